/*
 * Payload naming the notification type for reminder_add events.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ReminderAddEvent: BaseEvent
    {
        public string NotificationType { get; set; }
    }
}
