/*
 * Lists, fetches, adds, updates and removes Alert rows through the context inherited from
 * BaseRepository. Listing methods sort or filter read-only queries and page them. Write methods
 * only stage changes on the context, so the caller must save it before anything reaches the
 * database. Timestamps come from the caller, not a clock.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class AlertRepository : BaseRepository, IAlertRepository
    {
        public AlertRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Pages are zero-based: index 2 with range 10 skips 20 alerts and returns the 21st to
        /// 30th. Descending order, newest first, is the default.
        /// </summary>
        public IEnumerable<Alert> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            // The variable is typed IEnumerable, so the sorting and paging below run in memory
            // after every alert is read.
            IEnumerable<Alert> resou = _context.Alerts.AsNoTracking();
            if(resou == null)
                return null;
            IEnumerable<Alert> returnObject = null;
            if (!ascendant)
            {
                returnObject = resou.OrderByDescending(p => p.CreationDate);
            }
            else
            {
                returnObject = resou.OrderBy(p => p.CreationDate);
            }
            return returnObject.Skip(index * range).Take(range);
        }
        /// <summary>
        /// Same paging as the creation-date list, keyed on LastUpdatedDate instead.
        /// </summary>
        public IEnumerable<Alert> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<Alert> resou = _context.Alerts.AsNoTracking();
            if (resou == null)
                return null;
            IEnumerable<Alert> returnObject = null;
            if (!ascendant)
            {
                returnObject = resou.OrderByDescending(p => p.LastUpdatedDate);
            }
            else
            {
                returnObject = resou.OrderBy(p => p.LastUpdatedDate);
            }
            return returnObject.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Keeps alerts whose alarm is strictly later than date, yet orders them by creation date,
        /// newest first, not by alarm time.
        /// </summary>
        public IEnumerable<Alert> ListOrderedNextAlarm(DateTimeOffset date)
        {
            IEnumerable<Alert> resou = _context.Alerts.AsNoTracking();

            if (resou == null)
                return null;
            return resou.Where(p=>p.AlarmDate>date).OrderByDescending(p => p.CreationDate);
        }
        public IEnumerable<Alert> ListNotOrderedInDateRange(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            // Both bounds are inclusive, so an alarm exactly at startDate or endDate is kept. The
            // cast makes the filter run in memory.
            return ((IEnumerable<Alert>)_context.Alerts.AsNoTracking()).Where(p => startDate <= p.AlarmDate && p.AlarmDate <= endDate);
        }

        public IEnumerable<Alert> ListOrderedNextAlarmDate(DateTimeOffset startDate)
        {
            return ((IEnumerable<Alert>)_context.Alerts.AsNoTracking()).Where(p => startDate <= p.AlarmDate).OrderBy(p => p.AlarmDate);
        }

        public IEnumerable<String> ListAllIds()
        {
            // Stays an IQueryable, so only the Id column is fetched.
            return _context.Alerts.Select(p => p.Id).AsNoTracking();
        }

        public async Task<Alert> GetByIdAsync(string id)
        {
            return await _context.Alerts.FindAsync(id);
        }

        /// <summary>
        /// A null copy yields null. A null or empty Id is replaced by a new GUID string; otherwise
        /// the given Id is kept.
        /// </summary>
        public async Task<Alert> AddAsync(Alert copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {

            if (copy == null)
                return null;

            var item = new Alert(copy);

            if (String.IsNullOrEmpty(copy.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }

            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;

            await _context.Alerts.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Returns null when copy is null or no alert has this id. Id and CreationDate are never
        /// overwritten.
        /// </summary>
        public async Task<Alert> UpdateAsync(string id, Alert copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
                return null;

            var item = await _context.Alerts.FindAsync(id);

            if (item != null)
            {
                item.Title = copy.Title;
                item.PageType = copy.PageType;
                item.AlarmDate = copy.AlarmDate;
                item.AlertDelayMinutes = copy.AlertDelayMinutes;
                item.BlobImageId = copy.BlobImageId;
                item.LastUpdatedDate = updatedAt;


                _context.Alerts.Update(item);
            }


            return item;
        }

        /// <summary>
        /// Returns the alert marked for removal, or null for an unknown id.
        /// </summary>
        public async Task<Alert> RemoveAsync(string id)
        {
            var item = await _context.Alerts.FindAsync(id);

            if (item != null)
            {
                _context.Alerts.Remove(item);
            }

            return item;
        }
    }
}
