/*
 * Declares notification reads as a CompleteNotificationDTO with or without reminders, or the
 * reminders alone, plus a call that records a click on a global notification by its id.
 */
using main_shared.ModelsDTO.Notification;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedNotificationCenterService
    {
         Task<CompleteNotificationDTO> GetCompleteListOfNotification();
         Task<IEnumerable<ReminderNotificationDTO>> GetReminderNotifications();

         Task<CompleteNotificationDTO> GetCompleteListOfNotificationWithoutReminders();

         Task<bool> RegisterAClickOnAGlobalNotification(String globalnotificationId);


    }
}
