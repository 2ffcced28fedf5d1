/*
 * Reads and stages changes for CardPage rows through the base repository's _context. Pages belong
 * to a card through CardId, are ordered inside it by SortOrder, and are trashed by setting
 * DeletedDate. Queries return untracked sequences, while lookups by key or alert return tracked
 * entities; add, update and remove only stage changes until the context saves.
 */
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class CardPageRepository : BaseRepository, ICardPageRepository
    {
        public CardPageRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Zero-based paging by creation date, newest first by default. Because list is typed
        /// IEnumerable, the sort, Skip and Take run in memory over all pages; index 1 with range 5
        /// skips 5 and yields the next 5.
        /// </summary>
        public IEnumerable<CardPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {

            IEnumerable<CardPage> list = _context.CardPages.AsNoTracking();

            if (list == null)
            {
                return null;
            }

            IEnumerable<CardPage> items = null;

            if (!ascendant)
            {
                items = list.OrderByDescending(p => p.CreationDate);
            }
            else
            {
                items = list.OrderBy(p => p.CreationDate);
            }


            return items.Skip((index) * range).Take(range);

        }

        /// <summary>
        /// Same paging, keyed on LastUpdatedDate.
        /// </summary>
        public IEnumerable<CardPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<CardPage> list = _context.CardPages.AsNoTracking();
            if (list == null)
            {
                return null;
            }
            IEnumerable<CardPage> items = null;
            if (!ascendant)
            {

                items = list.OrderByDescending(p => p.LastUpdatedDate);
            }
            else
            {
                items = list.OrderBy(p => p.LastUpdatedDate);
            }


            return items.Skip((index) * range).Take(range);
        }

        /// <summary>
        /// Pages of one card, either trashed or live, sorted by SortOrder. The CardId filter runs
        /// in the database; the ordering runs in memory.
        /// </summary>
        public IEnumerable<CardPage> ListOrderedByPageFromParentId(string id, bool trash)
        {
            IEnumerable<CardPage> list = null;
            if (trash)
            {
                list = _context.CardPages.AsNoTracking().Where(p => p.CardId == id && p.DeletedDate != null);
            }
            else
            {
                list = _context.CardPages.AsNoTracking().Where(p => p.CardId == id && p.DeletedDate == null);
            }
            if (list == null)
            {
                return null;
            }
            return list.OrderBy(p => p.SortOrder);
        }

        /// <summary>
        /// Live pages with an alert attached, newest first; the sort runs in memory after the
        /// filter.
        /// </summary>
        public IEnumerable<CardPage> ListOrderedByCreationDateWithReminders()
        {

            IEnumerable<CardPage> list = null;
            list = _context.CardPages.AsNoTracking().Where(p => p.AlertId != null && p.DeletedDate == null);

            if (list == null)
            {
                return null;
            }

            return list.OrderByDescending(p => p.CreationDate);
        }

        public IEnumerable<string> ListAllIds()
        {
            return _context.CardPages.Select(p => p.Id).AsNoTracking();
        }
        public async Task<CardPage> GetByIdAsync(string id)
        {
            return await _context.CardPages.FindAsync(id);
        }

        /// <summary>
        /// Runs synchronously despite its name; returns the first tracked page with this alert,
        /// trashed or not, or null.
        /// </summary>
        public CardPage GetByAlertIdAsync(string alertid)
        {
            return _context.CardPages.FirstOrDefault(p => p.AlertId == alertid);
        }

        /// <summary>
        /// Stages a copy rather than the caller's instance; a null or empty Id gets a new GUID
        /// string, and both dates come from the arguments.
        /// </summary>
        public async Task<CardPage> AddAsync(CardPage copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = new CardPage((CardPageDTO)copy);
            if (string.IsNullOrEmpty(copy.Id))
            {
                item.Id = System.Guid.NewGuid().ToString();
            }
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;
            await _context.CardPages.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Overwrites layout, blob and ownership fields on the tracked page, keeping Id and
        /// CreationDate; changing CardId moves the page to another card. Returns null if copy is
        /// null or the id is unknown.
        /// </summary>
        public async Task<CardPage> UpdateAsync(string id, CardPage copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = await _context.CardPages.FindAsync(id);
            if (item != null)
            {
                item.SortOrder = copy.SortOrder;
                item.LandscapeMode = copy.LandscapeMode;
                item.Height = copy.Height;
                item.Width = copy.Width;
                item.PaperId = copy.PaperId;
                item.PageId = copy.PageId;
                item.DeletedDate = copy.DeletedDate;
                item.CardId = copy.CardId;
                item.AlertId = copy.AlertId;
                item.BlobImageId = copy.BlobImageId;
                item.BlobLayerId = copy.BlobLayerId;
                item.BlobLayerUpdatedAt = copy.BlobLayerUpdatedAt;
                item.LastUpdatedDate = updatedAt;

                _context.CardPages.Update(item);
            }
            return item;
        }

        public async Task<CardPage> RemoveAsync(string id)
        {
            var item = await _context.CardPages.FindAsync(id);
            if (item != null)
            {
                // Hard delete staged on the context; trashing goes through DeletedDate in
                // UpdateAsync instead.
                _context.CardPages.Remove(item);
            }
            return item;
        }
    }
}
