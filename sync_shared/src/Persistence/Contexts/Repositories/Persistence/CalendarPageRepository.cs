/*
 * Reads and stages changes to calendar pages held in the context's CalendarPages set, where a null
 * DeletedDate marks a live page and a set DeletedDate marks one in the trash. List queries use
 * AsNoTracking and return lazily evaluated sequences, so the database is queried only when the
 * caller enumerates the result. Because those sequences are typed IEnumerable, any ordering,
 * filtering or paging applied after the first Where runs in memory over the rows the database
 * returns. Find and FirstOrDefault lookups return tracked entities. AddAsync, UpdateAsync and
 * RemoveAsync only stage work in the context; nothing here calls SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Services.OpenAPI.v1;
using sync_shared.Persistences.Contexts;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class CalendarPageRepository : BaseRepository, ICalendarPageRepository
    {
        public CalendarPageRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Pages through every page in the set, trashed or not, sorted by CreationDate, newest
        /// first by default. With index 2 and range 10, the final step skips 20 items and returns
        /// up to the next 10.
        /// </summary>
        public IEnumerable<CalendarPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<CalendarPage> pages = _context.CalendarPages.AsNoTracking();
            if (pages == null) return null;
            IEnumerable<CalendarPage> result = null;
            if (!ascendant)
                result = pages.OrderByDescending(p => p.CreationDate);
            else
                result = pages.OrderBy(p => p.CreationDate);

            return result.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Pages the same way as ListOrderedByCreationDate but sorts by LastUpdatedDate.
        /// includeTrash defaults to true, so trashed pages are included unless the caller passes
        /// false.
        /// </summary>
        public IEnumerable<CalendarPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true)
        {
            IEnumerable<CalendarPage> pages = null;
            if (includeTrash)
                pages = _context.CalendarPages.AsNoTracking();
            else
                pages = _context.CalendarPages.Where(p => p.DeletedDate == null).AsNoTracking();

            if (pages == null) return null;
            IEnumerable<CalendarPage> result = null;
            if (!ascendant)
                result = pages.OrderByDescending(p => p.LastUpdatedDate);
            else
                result = pages.OrderBy(p => p.LastUpdatedDate);

            return result.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Returns one calendar's pages, matched on CalendarId, sorted by StartDateRange. trash
        /// picks either only trashed pages or only live pages, never both.
        /// </summary>
        public IEnumerable<CalendarPage> ListOrderedByStartDateFromParentId(string id, bool trash)
        {
            IEnumerable<CalendarPage> pages = null;
            if (trash)
                pages = _context.CalendarPages.Where(p => p.CalendarId == id && p.DeletedDate != null).AsNoTracking();
            else
                pages = _context.CalendarPages.Where(p => p.CalendarId == id && p.DeletedDate == null).AsNoTracking();

            if (pages == null)
                return null;

            return pages.OrderBy(p => p.StartDateRange);
        }

        /// <summary>
        /// Keeps only pages that lie wholly inside the window: a page must start at or after
        /// startDate and end at or before endDate, with both bounds inclusive. A page that starts
        /// inside the window but ends after endDate is dropped.
        /// </summary>
        public IEnumerable<CalendarPage> ListOrderedInDateRangeFromParentId(string id, DateTimeOffset startDate, DateTimeOffset endDate, bool trash)
        {
            IEnumerable<CalendarPage> pages = null;
            if (trash)
                pages = _context.CalendarPages.Where(p => p.CalendarId == id && p.DeletedDate != null).AsNoTracking();
            else
                pages = _context.CalendarPages.Where(p => p.CalendarId == id && p.DeletedDate == null).AsNoTracking();
            if (pages == null)
                return null;
            return pages.Where(p => startDate <= p.StartDateRange && p.EndDateRange <= endDate).OrderBy(p => p.StartDateRange);
        }

        /// <summary>
        /// Matches month against the stored PageMonth value only; the start and end dates are not
        /// checked.
        /// </summary>
        public IEnumerable<CalendarPage> ListOrderedInAMonthFromParentId(string id, int month, bool trash)
        {
            IEnumerable<CalendarPage> pages = null;
            if (trash)
                pages = _context.CalendarPages.Where(p => p.CalendarId == id && p.DeletedDate != null).AsNoTracking();
            else
                pages = _context.CalendarPages.Where(p => p.CalendarId == id && p.DeletedDate == null).AsNoTracking();
            if (pages == null)
                return null;
            return pages.Where(p => p.PageMonth == month).OrderBy(p => p.StartDateRange);
        }

        /// <summary>
        /// Applies the same inclusive window filter as ListOrderedInDateRangeFromParentId but does
        /// not sort, so the order is whatever the database returns.
        /// </summary>
        public IEnumerable<CalendarPage> ListNotOrderedInDateRangeFromParentId(string id, DateTimeOffset startDate, DateTimeOffset endDate, bool trash)
        {
            IEnumerable<CalendarPage> pages = null;
            if (trash)
                pages = _context.CalendarPages.Where(p => p.CalendarId == id && p.DeletedDate != null).AsNoTracking();
            else
                pages = _context.CalendarPages.Where(p => p.CalendarId == id && p.DeletedDate == null).AsNoTracking();
            if (pages == null)
                return null;
            return pages.Where(p => startDate <= p.StartDateRange && p.EndDateRange <= endDate);
        }

        /// <summary>
        /// Lists trashed or live pages from all calendars, oldest first.
        /// </summary>
        public IEnumerable<CalendarPage> ListOrderedByCreationDate(bool trash)
        {
            IEnumerable<CalendarPage> pages = null;
            if (trash)
                pages = _context.CalendarPages.Where(p => p.DeletedDate != null).AsNoTracking();
            else
                pages = _context.CalendarPages.Where(p => p.DeletedDate == null).AsNoTracking();
            if (pages == null) return null;
            return pages.OrderBy(p => p.CreationDate);
        }

        /// <summary>
        /// Returns only live pages that have an AlertId, newest first. No trash flag applies here.
        /// </summary>
        public IEnumerable<CalendarPage> ListOrderedByCreationDateWithReminders()
        {
            IEnumerable<CalendarPage> pages = null;
            pages = _context.CalendarPages.Where(p => p.AlertId != null && p.DeletedDate == null).AsNoTracking();
            if (pages == null) return null;
            return pages.OrderByDescending(p => p.CreationDate);
        }

        /// <summary>
        /// Only the Id column is selected. Because pageIds is typed IEnumerable, Count() enumerates
        /// the matching ids in memory rather than asking the database for a count.
        /// </summary>
        public int AllCount(bool trash = false)
        {
            IEnumerable<string> pageIds = null;
            int count = 0;
            if (trash)
                pageIds = _context.CalendarPages.Where(p => p.DeletedDate != null).Select(p => p.Id).AsNoTracking();
            else
                pageIds = _context.CalendarPages.Where(p => p.DeletedDate == null).Select(p => p.Id).AsNoTracking();

            if (pageIds != null)
                count = pageIds.Count();
            return count;
        }

        /// <summary>
        /// Includes the ids of trashed pages as well as live ones.
        /// </summary>
        public IEnumerable<string> ListAllIds()
        {
            return _context.CalendarPages.Select(p => p.Id).AsNoTracking();
        }

        /// <summary>
        /// Looks a page up by its calendar id together with its PageId number. The returned entity
        /// is tracked and is null when no page matches.
        /// </summary>
        public async Task<CalendarPage> GetByPageIdAsync(string id, int pageid)
        {
            return await _context.CalendarPages.FirstOrDefaultAsync(p => p.CalendarId == id && p.PageId == pageid);
        }

        /// <summary>
        /// FindAsync first checks entities the context already tracks and queries the database only
        /// when none matches.
        /// </summary>
        public async Task<CalendarPage> GetByIdAsync(string id)
        {
            return await _context.CalendarPages.FindAsync(id);
        }
        /// <summary>
        /// Runs synchronously despite its name. It returns the most recently created page of the
        /// given calendar whose CreationDate is strictly later than startDate, or null if there is
        /// none.
        /// </summary>
        public CalendarPage GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId, bool trash = false)
        {
            IEnumerable<CalendarPage> pages = null;
            if (trash)
                pages = _context.CalendarPages.Where(p => p.DeletedDate != null && p.CalendarId == parentId).AsNoTracking();
            else
                pages = _context.CalendarPages.Where(p => p.DeletedDate == null && p.CalendarId == parentId).AsNoTracking();

            if (pages == null) return null;
            return pages.Where(p => startDate < p.CreationDate).OrderByDescending(p => p.CreationDate).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first page with this AlertId, whether it is trashed or not. The result is
        /// tracked and runs synchronously.
        /// </summary>
        public CalendarPage GetByAlertIdAsync(string alertid)
        {
            return _context.CalendarPages.FirstOrDefault(p => p.AlertId == alertid);
        }

        /// <summary>
        /// Builds a new entity from copy's CalendarPageDTO view instead of adding the caller's
        /// instance. The caller-supplied timestamps replace any timestamps on copy.
        /// </summary>
        public async Task<CalendarPage> AddAsync(CalendarPage copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
                return null;

            var categoryCopy = new CalendarPage((CalendarPageDTO)copy) { };

            // A GUID is generated only when copy has no Id. A non-empty Id on copy is not replaced
            // here.
            if (String.IsNullOrEmpty(copy.Id))
                categoryCopy.Id = Guid.NewGuid().ToString();

            categoryCopy.CreationDate = createdAt;
            categoryCopy.LastUpdatedDate = updateAt;
            // Only marks the entity as Added in the context; the row is written when the context's
            // changes are saved.
            await _context.CalendarPages.AddAsync(categoryCopy);
            return categoryCopy;
        }

        /// <summary>
        /// Returns null when copy is null or when no page has this id. Otherwise it returns the
        /// tracked entity after the update.
        /// </summary>
        public async Task<CalendarPage> UpdateAsync(string id, CalendarPage copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
                return null;

            var categoryCopy = await _context.CalendarPages.FindAsync(id);
            if (categoryCopy != null)
            {
                // Id and CreationDate are not copied, so they keep their stored values. Every
                // other field assigned below is overwritten, including DeletedDate, which can move
                // a page into or out of the trash.
                categoryCopy.StartDateRange = copy.StartDateRange;
                categoryCopy.EndDateRange = copy.EndDateRange;
                categoryCopy.LandscapeMode = copy.LandscapeMode;
                categoryCopy.Height = copy.Height;
                categoryCopy.Width = copy.Width;
                categoryCopy.PaperId = copy.PaperId;
                categoryCopy.PageId = copy.PageId;
                categoryCopy.PageMonth = copy.PageMonth;
                categoryCopy.DeletedDate = copy.DeletedDate;
                categoryCopy.CalendarId = copy.CalendarId;
                categoryCopy.AlertId = copy.AlertId;
                categoryCopy.BlobImageId = copy.BlobImageId;
                // Timestamp not updated Out of scope

                categoryCopy.LastUpdatedDate = updatedAt;

                // Marks the entity Modified so every column is written on save, not just the
                // columns that changed.
                _context.CalendarPages.Update(categoryCopy);
            }
            return categoryCopy;
        }

        /// <summary>
        /// Stages a hard delete of the row, which is different from moving the page to the trash
        /// through DeletedDate. It returns the removed entity, or null when no page has this id.
        /// </summary>
        public async Task<CalendarPage> RemoveAsync(string id)
        {
            var calendarCopy = await _context.CalendarPages.FindAsync(id);
            if (calendarCopy != null)
            {
                _context.CalendarPages.Remove(calendarCopy);
            }

            return calendarCopy;
        }
    }
}
