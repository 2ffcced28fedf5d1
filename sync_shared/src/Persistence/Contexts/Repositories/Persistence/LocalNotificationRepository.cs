/*
 * Reads and stages changes to local notification rows through the app's Entity Framework context.
 * The list methods filter on the notified flag and the alarm date, read without tracking, and
 * return deferred sequences that query again each time they are enumerated. The find and get
 * methods return tracked entities. AddAsync, UpdateAsync and RemoveAsync only mark entities on the
 * context, and those changes reach the database only when SaveChanges is called on that same
 * context.
 */
namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    using Microsoft.EntityFrameworkCore;
    using sync_shared.Domain.Models.Base;
    using sync_shared.Domain.Repositories;
    using sync_shared.Persistences.Contexts;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class LocalNotificationRepository : BaseRepository, ILocalNotificationRepository
    {
        public LocalNotificationRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns one zero-based page of notifications whose notified flag matches and whose alarm
        /// date is strictly after startdate, newest first unless ascendant is true. Because items
        /// is typed IEnumerable, only the flag filter runs in the database; the date filter, sort
        /// and paging run in memory. Example: index 2 and range 10 skip 20 and yield the 21st to
        /// 30th items, while range 0 yields nothing.
        /// </summary>
        public IEnumerable<LocalNotification> ListOrderedByAlarmDate(int index, int range, bool alarmNotified,
            DateTimeOffset startdate, bool ascendant = false)
        {
            IEnumerable<LocalNotification> items = _context.LocalNotifications.AsNoTracking().Where(p => p.IsAlarmNotified == alarmNotified);
            if (items == null) { return null; }

            var items1 = items.Where(p => p.AlarmDate > startdate);

            IEnumerable<LocalNotification> items2 = null;
            if (!ascendant)
            {
                items2 = items1.OrderByDescending(p => p.AlarmDate);
            }
            else
            {
                items2 = items1.OrderBy(p => p.AlarmDate);
            }
            return items2.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Applies no sort: yields untracked notifications whose alarm is set and whose notified
        /// flag matches.
        /// </summary>
        public IEnumerable<LocalNotification> ListOrderedAlarmSet(bool alarmnotified)
        {
            return _context.LocalNotifications.AsNoTracking().Where(p => p.IsAlarmNotified == alarmnotified && p.IsAlarmSet);
        }

        /// <summary>
        /// Same filters as ListOrderedByAlarmDate but unpaged, keeping alarm dates in (startdate,
        /// enddate]: an alarm exactly at startdate is left out, and one exactly at enddate is kept.
        /// </summary>
        public IEnumerable<LocalNotification> ListOrderedByAlarmDateInPeriod(bool alarmNotified, DateTimeOffset startdate,
            DateTimeOffset enddate, bool ascendant = false)
        {
            IEnumerable<LocalNotification> items = _context.LocalNotifications.AsNoTracking().Where(p => p.IsAlarmNotified == alarmNotified);
            if (items == null) { return null; }

            var items1 = items.Where(p => p.AlarmDate > startdate);
            if (items1 == null) { return null; }

            var items2 = items1.Where(p => p.AlarmDate <= enddate);
            if (items2 == null) { return null; }

            if (!ascendant)
            {
                return items2.OrderByDescending(p => p.AlarmDate);
            }
            else
            {
                return items2.OrderBy(p => p.AlarmDate);
            }
        }


        /// <summary>
        /// SingleOrDefault returns null when no alarm is set and throws InvalidOperationException
        /// if more than one notification has IsAlarmSet.
        /// </summary>
        public LocalNotification FindByAlarmSet()
        {
            return _context.LocalNotifications.SingleOrDefault(p => p.IsAlarmSet);
        }

        public LocalNotification FindByAlertId(string alertid)
        {
            return _context.LocalNotifications.SingleOrDefault(p => p.AlertId == alertid);
        }

        public async Task<LocalNotification> GetByIdAsync(string id)
        {
            return await _context.LocalNotifications.FindAsync(id);
        }

        /// <summary>
        /// Returns the highest stored MessageId plus one, or mincode only when the table is empty.
        /// Example: ids 5 and 9 give 10; an empty table with mincode 100 gives 100, but a lone id 3
        /// gives 4. All ids are loaded into memory before Max is taken.
        /// </summary>
        public int GetMaxMessageId(int mincode)
        {
            int newID = mincode;
            if (_context.LocalNotifications.Count() > 0)
            {
                newID = _context.LocalNotifications.Select(p => p.MessageId).ToList().Max() + 1;
            }
            return newID;
        }

        public async Task<LocalNotification> AddAsync(string id, LocalNotification copy, DateTimeOffset createdAt)
        {
            // A null copy or an empty id returns null and adds nothing.
            if (copy == null) { return null; }

            var item = new LocalNotification(copy);

            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            item.Id = id;
            item.CreatedAt = createdAt;
            item.UpdatedAt = null;
            item.Title = copy.Title;
            item.Message = copy.Message;
            item.Type = copy.Type;
            item.AlarmDate = copy.AlarmDate;
            item.AlertId = copy.AlertId;
            item.AlertSound = copy.AlertSound;
            // A new notification always starts neither set nor notified, whatever the copy holds,
            // and UpdatedAt stays null.
            item.IsAlarmSet = false;
            item.IsAlarmNotified = false;
            item.MessageId = copy.MessageId;

            await _context.LocalNotifications.AddAsync(item);
            return item;
        }

        public async Task<LocalNotification> UpdateAsync(string id, LocalNotification copy, DateTimeOffset updatedAt)
        {
            if (copy == null) { return null; }

            // Keeps Id and CreatedAt but takes both flags from copy. Returns null, with nothing
            // changed, when no row has this id.
            var item = await _context.LocalNotifications.FindAsync(id);
            if (item != null)
            {
                item.UpdatedAt = updatedAt;
                item.Title = copy.Title;
                item.Message = copy.Message;
                item.Type = copy.Type;
                item.AlarmDate = copy.AlarmDate;
                item.AlertId = copy.AlertId;
                item.AlertSound = copy.AlertSound;
                item.IsAlarmSet = copy.IsAlarmSet;
                item.IsAlarmNotified = copy.IsAlarmNotified;
                item.MessageId = copy.MessageId;
                _context.LocalNotifications.Update(item);
            }
            return item;
        }

        public async Task<LocalNotification> RemoveAsync(string id)
        {
            var item = await _context.LocalNotifications.FindAsync(id);
            if (item != null)
            {
                _context.LocalNotifications.Remove(item);
            }
            return item;
        }
    }
}
