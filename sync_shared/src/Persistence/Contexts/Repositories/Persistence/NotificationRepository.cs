/*
 * Reads and writes Notification rows through the context inherited from BaseRepository, with no
 * trash handling, so every query sees all rows matching its filters. Queries return deferred
 * no-tracking sequences, while key lookups return tracked entities and the write methods only
 * stage changes until the context is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Models;
using sync_shared.Services.OpenAPI.v1;
using sync_shared.Persistences.Contexts;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class NotificationRepository : BaseRepository, INotificationRepository
    {
        public NotificationRepository(AppDbContext context) : base(context)
        {
        }


        /// <summary>
        /// Loads every notification into memory with AsEnumerable before sorting and paging; index
        /// is zero-based, so index 1 with range 5 returns the 6th to 10th.
        /// </summary>
        public IEnumerable<Notification> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            var items = _context.Notifications
                .AsNoTracking()?
                .AsEnumerable();
            if (items == null)
            {
                return null;
            }
            IEnumerable<Notification>? list = null;
            if (ascendant == false)
                list = items.OrderByDescending(p => p.CreationDate);
            else
                list = items.OrderBy(p => p.CreationDate);
            return
                list.Skip(((int)index) * range)
                .Take(range);
        }

        /// <summary>
        /// Because items is typed IEnumerable, the ordering and paging also run in memory over all
        /// rows.
        /// </summary>
        public IEnumerable<Notification> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<Notification>? items = null;
            items = _context.Notifications
                .AsNoTracking();

            if (items == null)
            {
                return null;
            }
            IEnumerable<Notification>? list = null;
            if (ascendant == false)
                list = items.OrderByDescending(p => p.LastUpdatedDate);
            else
                list = items.OrderBy(p => p.LastUpdatedDate);
            return
                list.Skip(((int)index) * range)
                .Take(range);
        }

        /// <summary>
        /// Both flags must match exactly: contact true with document false keeps only notifications
        /// that are new-contact and not document-sharing. The date bound here is inclusive while
        /// ListOrderedBeforeADate's is exclusive, so for the same arguments the two lists split the
        /// rows with no overlap or gap.
        /// </summary>
        public IEnumerable<Notification> ListOrderedAfterADate(DateTimeOffset startDate, bool contact, bool document)
        {
            IEnumerable<Notification>? op = null;
            op = _context.Notifications.Where(p => p.IsNewContact == contact && p.IsSharingDocument == document)
                .AsNoTracking();

            if (op == null)
            {
                return null;
            }
            return op
                    .Where(p => startDate <= p.CreationDate)
                    .OrderByDescending(p => p.CreationDate);
        }

        /// <summary>
        /// Returns matching notifications created strictly before startDate, newest first; the date
        /// filter and sort run in memory after the flag filter.
        /// </summary>
        public IEnumerable<Notification> ListOrderedBeforeADate(DateTimeOffset startDate, bool contact, bool document)
        {
            IEnumerable<Notification>? op = null;
            op = _context.Notifications.Where(p => p.IsNewContact == contact && p.IsSharingDocument == document)
                .AsNoTracking();

            if (op == null)
            {
                return null;
            }
            return op
                    .Where(p => p.CreationDate < startDate)
                    .OrderByDescending(p => p.CreationDate);
        }



        public IEnumerable<string> ListAllIds()
        {
            return _context.Notifications
                    .Select(p => p.Id)
                    .AsNoTracking();
        }

        public async Task<Notification> GetByIdAsync(string id)
        {
            return await _context.Notifications.FindAsync(id);
        }

        /// <summary>
        /// Adds a new Notification built from copy, with both dates taken from the parameters; a
        /// GUID Id is generated only when copy has none.
        /// </summary>
        public async Task<Notification> AddAsync(Notification copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
            {
                return null;
            }
            Notification item = new(copy);
            if (string.IsNullOrEmpty(copy.Id))
            {
                item.Id = Guid.NewGuid().ToString();

            }
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;
            await _context.Notifications.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Copies only IsSharingDocument, TableType, IsNewContact and ContactId, so CreationDate
        /// and Id keep their stored values; returns null if copy is null or the id is unknown.
        /// </summary>
        public async Task<Notification> UpdateAsync(string id, Notification copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = await _context.Notifications.FindAsync(id);
            if (item != null)
            {
                item.IsSharingDocument = copy.IsSharingDocument;
                item.TableType = copy.TableType;
                item.IsNewContact = copy.IsNewContact;
                item.ContactId = copy.ContactId;
                item.LastUpdatedDate = updatedAt;
                _context.Notifications.Update(item);
            }
            return item;
        }

        /// <summary>
        /// Stages a hard delete and returns null when no notification has the id.
        /// </summary>
        public async Task<Notification> RemoveAsync(string id)
        {
            var item = await _context.Notifications.FindAsync(id);
            if (item != null)
            {
                _context.Notifications.Remove(item);
            }

            return item;
        }
    }
}
