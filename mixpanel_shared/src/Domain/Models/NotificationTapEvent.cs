/*
 * Payload naming the notification type for notification_tap events.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class NotificationTapEvent:BaseEvent
    {
        public string NotificationType { get; set; }
    }
}
