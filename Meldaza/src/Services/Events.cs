using System.Collections.Generic;
using main_shared.ModelsDTO.Attributes;
using mobile_handler.Domain.Models.Attributes;
using Meldaza.Models;
using Prism.Events;

namespace Meldaza
{
    /// <summary>
    /// Base of every payload sent through the app's events.
    /// </summary>
    public class PayloadBase
    {
    }

    /// <summary>
    /// A change of the data behind the screens (ModelChangeNotifier sends it, the view models'
    /// watchers apply it).
    /// </summary>
    public class ModelChangedEvent : PubSubEvent<ModelChangedPayload>
    {
    }

    public class ModelChangedPayload : PayloadBase
    {
        /// <summary>
        /// The changed item; null for a category change.
        /// </summary>
        public string AffectedId { get; set; }

        public IEnumerable<ModelChangedDescriptor> Changes { get; set; }
    }

    public class ModelChangedDescriptor
    {
        public ModelChangeType ChangeType { get; set; }

        public string NewName { get; set; }

        public int? NewColor { get; set; }

        public int CountDelta { get; set; }

        public int NewStatus { get; set; }

        public HomeItemType ScannedPagesType { get; set; }

        public CategoryType? Category { get; set; }
    }

    public class CalendarChangedEvent : PubSubEvent<PayloadBase>
    {
    }

    public class CalendarChangedPayload : PayloadBase
    {
        public bool RefreshEvents { get; set; }

        public bool RefreshDiaryPage { get; set; }
    }

    public class CultureChangedEvent : PubSubEvent<CultureChangedPayload>
    {
    }

    public class CultureChangedPayload : PayloadBase
    {
        public CultureChangedPayload(string locale)
        {
            Locale = locale;
        }

        public string Locale { get; }
    }

    /// <summary>
    /// The app came back to the foreground: pending notifications are looked up again.
    /// </summary>
    public class PendingNotificationEvent : PubSubEvent<PendingNotificationPayload>
    {
    }

    public class PendingNotificationPayload : PayloadBase
    {
    }

    /// <summary>
    /// New pages were scanned into a folder.
    /// </summary>
    public class NewScanNotificationEvent : PubSubEvent<NewScanNotificationEventPayload>
    {
    }

    public class NewScanNotificationEventPayload : PayloadBase
    {
        public NewScanNotificationEventPayload(string folderID, string title, HomeItemType type)
        {
            FolderID = folderID;
            Title = title;
            Type = type;
        }

        public string FolderID { get; }

        public string Title { get; }

        public HomeItemType Type { get; }
    }

    /// <summary>
    /// A local notification (reminder, event) was tapped.
    /// </summary>
    public class NotificationEvent : PubSubEvent<NotificationPayload>
    {
    }

    public class NotificationPayload : PayloadBase
    {
        public MobileLocalNotificationType NotificationType { get; set; }

        public string NotificationId { get; set; }
    }

    /// <summary>
    /// An invitation link added a contact.
    /// </summary>
    public class NewContactFromLinkEvent : PubSubEvent<NewContactFromLinkPayload>
    {
    }

    public class NewContactFromLinkPayload : PayloadBase
    {
        public string ContactName { get; set; }

        /// <summary>
        /// What the server answered to the link.
        /// </summary>
        public oauth_shared.Services.OpenAPI.v3.ContactStatusType Status { get; set; }
    }

    /// <summary>
    /// A push-notification link asks the app to open one of its views.
    /// </summary>
    public class NewOneSignalActionFromLinkEvent : PubSubEvent<NewOneSignalActionFromLinkPayload>
    {
    }

    public class NewOneSignalActionFromLinkPayload : PayloadBase
    {
        public OneSignalActionType ActionType { get; set; }

        public string NSUrl { get; set; }
    }
}
