/*
 * Declares the contract for local notifications: listings by alarm date from a start date or
 * within a period, lookups by alarm set or alert id, and async add, update and remove by id.
 * AddAsync takes the alert id and a LocalNotificationType, while UpdateAsync takes neither and
 * instead takes alarmset and isalarmnotified flags.
 */
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface ILocalNotificationService
    {
        /// <summary>
        /// Combines paging by index and range with a required alarmNotified flag and a start date.
        /// </summary>
        IEnumerable<LocalNotification> ListOrderedByAlarmDate(int index, int range,bool alarmNotified, DateTimeOffset startdate, bool ascendant = false);
        IEnumerable<LocalNotification> ListOrderedByAlarmDateInPeriod(bool alarmNotified, DateTimeOffset startdate, DateTimeOffset enddate, bool ascendant = false);
        IEnumerable<LocalNotification> ListOrderedAlarmSet(bool alarmnotified);
        LocalNotification FindByAlarmSet();
        LocalNotification FindByAlertId(string alertid);
        Task<LocalNotification> GetByIdAsync(string id);
        Task<LocalNotification> AddAsync(
            string id,
            string title,
            string message,
            string alertId,
            DateTimeOffset alarmdate,
            LocalNotificationType type,
            bool sound,
            int mincode);
        /// <summary>
        /// changecode is false when omitted.
        /// </summary>
        Task<LocalNotification> UpdateAsync(
            string id,
            string title,
            string message,
            DateTimeOffset alarmdate,
            bool alarmset,
            bool isalarmnotified,
            bool changecode = false);
        Task<LocalNotification> RemoveAsync(string id);
    }
}
