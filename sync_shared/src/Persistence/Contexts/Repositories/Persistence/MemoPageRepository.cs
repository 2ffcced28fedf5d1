/*
 * Lists, counts, finds and stages changes to memo pages through the app's Entity Framework
 * context. A page whose DeletedDate is set counts as trash, and most queries choose between
 * trashed and live pages on that field. List and count queries read without tracking and stay
 * deferred, so each enumeration queries again. GetByIdAsync and GetByAlertIdAsync return tracked
 * entities. Add, update and remove only mark entities on the context, and the changes reach the
 * database only when SaveChanges is called on it.
 */
namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    using Microsoft.EntityFrameworkCore;
    using sync_shared.Domain.Models;
    using sync_shared.Domain.Repositories;
    using sync_shared.Persistences.Contexts;
    using sync_shared.Services.OpenAPI.v1;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class MemoPageRepository : BaseRepository, IMemoPageRepository
    {
        public MemoPageRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns one zero-based page of all pages, trash included, newest creation first unless
        /// ascendant is true. Sorting and paging run in memory because items is typed IEnumerable.
        /// Example: index 0 and range 20 yield the first 20.
        /// </summary>
        public IEnumerable<MemoPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<MemoPage> items = _context.MemoPages.AsNoTracking();
            if (items == null) { return null; }

            IEnumerable<MemoPage> items1 = null;

            if (!ascendant)
            {
                items1 = items.OrderByDescending(p => p.CreationDate);
            }
            else
            {
                items1 = items.OrderBy(p => p.CreationDate);
            }
            
            return items1.Skip(index * range).Take(range);
        }

        /// <summary>
        /// includeTrash true keeps deleted pages; false keeps only pages with no DeletedDate. The
        /// live filter runs in the database, and sorting by LastUpdatedDate and paging run in
        /// memory.
        /// </summary>
        public IEnumerable<MemoPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false,
            bool includeTrash = true)
        {
            IEnumerable<MemoPage> items = null;
            if (includeTrash)
            {
                items = _context.MemoPages.AsNoTracking();
            }
            else
            {
                items = _context.MemoPages.AsNoTracking().Where(p => p.DeletedDate == null);
            }

            if (items == null) { return null; }

            IEnumerable<MemoPage> items1 = null;
            
            if (!ascendant)
            {
                items1 = items.OrderByDescending(p => p.LastUpdatedDate);
            }
            else
            {
                items1 = items.OrderBy(p => p.LastUpdatedDate);
            }
            
            return items1.Skip(index * range).Take(range);
        }

        /// <summary>
        /// trash true yields only deleted pages, false only live ones, newest creation first and
        /// unpaged.
        /// </summary>
        public IEnumerable<MemoPage> ListOrderedByCreationDateDesc( bool trash)
        {
            IEnumerable<MemoPage> items = null;
            if (trash)
            {
                items = _context.MemoPages.AsNoTracking().Where(p => p.DeletedDate != null);
            }
            else
            {
                items = _context.MemoPages.AsNoTracking().Where(p => p.DeletedDate == null);
            }

            if (items == null) { return null; }
            return items.OrderByDescending(p => p.CreationDate);
        }

        /// <summary>
        /// Live pages that carry an AlertId, oldest creation first.
        /// </summary>
        public IEnumerable<MemoPage> ListOrderedByCreationDateWithReminders()
        {
            IEnumerable<MemoPage> items = null;
            items = _context.MemoPages.AsNoTracking().Where(p => p.AlertId != null && p.DeletedDate == null);

            if (items == null) { return null; }

            return items.OrderBy(p => p.CreationDate);
        }

        /// <summary>
        /// Counts trashed pages when trash is true, otherwise live pages. The selected ids are
        /// enumerated to count them, so they are not counted by a single database COUNT.
        /// </summary>
        public int AllCount(bool trash = false)
        {
            IEnumerable<string> noIds = null;
            int count = 0;
            if (trash)
            {
                noIds = _context.MemoPages.Where(p => p.DeletedDate != null).AsNoTracking().Select(p => p.Id);
            }
            else
            {
                noIds = _context.MemoPages.Where(p => p.DeletedDate == null).AsNoTracking().Select(p => p.Id);
            }

            if (noIds != null)
            {
                count = noIds.Count();
            }
            return count;
        }

        public IEnumerable<string> ListAllIds()
        {
            return _context.MemoPages.AsNoTracking().Select(p => p.Id);
        }

        /// <summary>
        /// FindAsync checks entities the context already tracks before querying by key, and yields
        /// null if none is found.
        /// </summary>
        public async Task<MemoPage> GetByIdAsync(string id)
        {
            return await _context.MemoPages.FindAsync(id);
        }

        /// <summary>
        /// FirstOrDefault takes the first match and does not throw when several pages share an
        /// alert id, unlike the notification lookup.
        /// </summary>
        public MemoPage GetByAlertIdAsync(string alertid)
        {
            return _context.MemoPages.FirstOrDefault(p => p.AlertId == alertid);
        }

        /// <summary>
        /// Returns the most recently created trashed or live page created strictly after startDate,
        /// or null if there is none. Example: with pages created at 09:00 and 11:00 and startDate
        /// 10:00, the 11:00 page is returned.
        /// </summary>
        public MemoPage GetAnyLastCreatedAsync(DateTimeOffset startDate, bool trash = false)
        {
            IEnumerable<MemoPage> items = null;
            if (trash)
            {
                items = _context.MemoPages.Where(p => p.DeletedDate != null).AsNoTracking();
            }
            else
            {
                items = _context.MemoPages.Where(p => p.DeletedDate == null).AsNoTracking();
            }

            if (items == null) { return null; }

            var items1 = items.Where(p => startDate < p.CreationDate).OrderByDescending(p => p.CreationDate);
            return items1.FirstOrDefault();
        }

        public async Task<MemoPage> AddAsync(MemoPage copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null) { return null; }

            // The Id is replaced with a new 36-character Guid string only when copy has none;
            // otherwise it is left as the constructor set it. Both dates always come from the
            // arguments, not from copy.
            var item = new MemoPage((MemoPageDTO)copy);

            if ( string.IsNullOrEmpty(copy.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;

            await _context.MemoPages.AddAsync(item);
            return item;
        }

        public async Task<MemoPage> UpdateAsync(string id, MemoPage copy, DateTimeOffset updatedAt)
        {
            if (copy == null) { return null; }

            // Copies only the fields listed below, so CreationDate is kept. Copying DeletedDate is
            // how a page moves into or out of trash. Returns null, with nothing changed, when the
            // id is not found.
            var item = await _context.MemoPages.FindAsync(id);
            if (item != null)
            {
                item.GeoLocation = copy.GeoLocation;
                item.PhoneNumber = copy.PhoneNumber;
                item.Latitude = copy.Latitude;
                item.Longitude = copy.Longitude;
                item.Height = copy.Height;
                item.Width = copy.Width;
                item.PaperId = copy.PaperId;
                item.DeletedDate = copy.DeletedDate;
                item.OcrPhoneId = copy.OcrPhoneId;
                item.AlertId = copy.AlertId;
                item.BlobImageId = copy.BlobImageId;

                item.LastUpdatedDate = updatedAt;
                _context.MemoPages.Update(item);
            }
            return item;
        }

        public async Task<MemoPage> RemoveAsync(string id)
        {
            // Returns the removed page, or null when the id is not found.
            var item = await _context.MemoPages.FindAsync(id);
            if (item != null)
            {
                _context.MemoPages.Remove(item);
            }
            return item;
        }

    }
}
