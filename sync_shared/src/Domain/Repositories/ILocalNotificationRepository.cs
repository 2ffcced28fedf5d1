/*
 * Declares local storage access for LocalNotification items with caller-supplied ids and no
 * ITableRepository base: alarm-date listings filtered by notified state, lookups by alarm-set
 * state or alert id, a maximum message id query, and async get, add, update and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models.Base;

namespace sync_shared.Domain.Repositories
{
    public interface ILocalNotificationRepository
    {
        /// <summary>
        /// alarmNotified and startdate are required; only ascendant has a default, which is false.
        /// </summary>
        IEnumerable<LocalNotification> ListOrderedByAlarmDate(int index, int range, bool alarmNotified, DateTimeOffset startdate, bool ascendant = false);
        /// <summary>
        /// Bounded by both startdate and enddate and, unlike the listing above, not paged.
        /// </summary>
        IEnumerable<LocalNotification> ListOrderedByAlarmDateInPeriod(bool alarmNotified, DateTimeOffset startdate, DateTimeOffset enddate, bool ascendant = false);
        IEnumerable<LocalNotification> ListOrderedAlarmSet(bool alarmnotified);

        /// <summary>
        /// Takes no arguments and returns a single notification directly rather than a Task.
        /// </summary>
        LocalNotification FindByAlarmSet();
        LocalNotification FindByAlertId(string alertid);

        Task<LocalNotification> GetByIdAsync(string id);
        /// <summary>
        /// Returns an int for the int mincode argument, synchronously.
        /// </summary>
        int GetMaxMessageId(int mincode);
        
        /// <summary>
        /// The id is passed separately from the copy, and only a creation timestamp is taken.
        /// </summary>
        Task<LocalNotification> AddAsync(string id, LocalNotification copy, DateTimeOffset createdAt);
        Task<LocalNotification> UpdateAsync(string id, LocalNotification copy, DateTimeOffset updatedAt);
        Task<LocalNotification> RemoveAsync(string id);
    }
}
