/*
 * Holds a single row of the notification center. One class covers news, reminders, scan results,
 * shared documents and added contacts, and NotificationType decides which fields are filled in.
 * Computed properties (DisplayTitle, DisplaySentence, NotificationDate, ImageId, SvgSource) switch
 * on NotificationType to choose texts, date and icon. Plain auto-properties raise no change
 * notifications, so values are meant to be set once when the row is built.
 */
using Prism.Mvvm;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Helpers;
using Meldaza.Resx;
using System;

namespace Meldaza.ViewModels
{
    public class NotificationViewModel : BindableBase
    {
        #region Shared Properties
        public string Id { get; set; }

        public NotificationType NotificationType { get; set; }

        public string Title { get; set; }

        public string Sentence { get; set; }

        public string Locale { get; set; }

        /// <summary>
        /// Only News rows (thumbnail blob id) and ContactAdded rows (contact id) have an image id.
        /// All other types return null.
        /// </summary>
        public string ImageId
        {
            get
            {
                switch (NotificationType)
                {
                    case NotificationType.News:
                        return BlobThumbnailId;
                    case NotificationType.ContactAdded:
                        return ContactId;
                    default:
                        return null;
                }
            }
        }

        public DateTimeOffset? ArticleDate { get; set; }

        public string LinkUrl { get; set; }

        public string BlobThumbnailId { get; set; }

        public string ContactId { get; set; }

        public string ContactName { get; set; }

        public DateTimeOffset? CreatedDate { get; set; }

        public HomeItemType? ItemTypeDef { get; set; }

        public HomeItemType? ScaneitemTypeDef { get; set; }

        /// <summary>
        /// Reminder titles depend on the kind of item. Both the item and page variants of cards and
        /// notes share one title, and unknown item kinds fall back to the default reminder title.
        /// News titles come from the server, while other types use fixed resource strings.
        /// </summary>
        public string DisplayTitle
        {
            get
            {
                switch (NotificationType)
                {
                    case NotificationType.Reminder:
                        switch (ItemTypeDef)
                        {
                            case HomeItemType.CardItem:
                            case HomeItemType.CardPage:
                                return AppResources.NotificationCenterReminderTitleCard;
                            case HomeItemType.NoteItem:
                            case HomeItemType.NotePage:
                                return AppResources.NotificationCenterReminderTitleNote;
                            case HomeItemType.FlashCardFolder:
                                return AppResources.NotificationCenterReminderTitleFlashCardFolder;
                            case HomeItemType.MemoItem:
                                return AppResources.NotificationCenterReminderTitleMemo;
                            case HomeItemType.CalendarPage:
                                return AppResources.NotificationCenterReminderTitleCalendarPage;
                            default:
                                return AppResources.NotificationCenterReminderTitleDefault;
                        }
                    case NotificationType.News:
                        return Title;
                    case NotificationType.Filling:
                        return AppResources.NotificationCenterScanDocumentTitleDefault;
                    case NotificationType.SharedDocument:
                        return AppResources.NotificationCenterSharingDocumentTitleDefault;
                    case NotificationType.ContactAdded:
                        return AppResources.NotificationCenterContactAddedTitleDefault;
                    default:
                        return Title;
                }
            }
        }

        /// <summary>
        /// Filling rows build their sentence from the item kind and FolderTitle. ContactAdded rows
        /// insert ContactName into a format string. News rows use the server sentence as is.
        /// </summary>
        public string DisplaySentence
        {
            get
            {
                switch (NotificationType)
                {
                    case NotificationType.Reminder:
                        return AppResources.NotificationCenterReminderSentenceBase;
                    case NotificationType.News:
                        return Sentence;
                    case NotificationType.Filling:
                        // Example: ItemTypeDef Scan with ScaneitemTypeDef NoteItem gives
                        // SingleNoteText as the first format argument and FolderTitle as the
                        // second.
                        return string.Format(AppResources.NotificationCenterScanDocumentSentenceBase, _GetItemTypeNotificationString(ItemTypeDef, ScaneitemTypeDef), FolderTitle);

                    case NotificationType.SharedDocument:
                        return AppResources.NotificationCenterSharingDocumentSentenceBase;
                    case NotificationType.ContactAdded:
                        return string.Format(AppResources.NotificationCenterContactAddedSentenceBase, ContactName);
                    default:
                        return Title;
                }
            }
        }

        /// <summary>
        /// Picks the date field matching the type, so sorting uses one property for every kind of
        /// row. An unknown type returns null and sorts last in the newest-first lists.
        /// </summary>
        public DateTimeOffset? NotificationDate
        {
            get
            {
                switch (NotificationType)
                {
                    case NotificationType.News: return ArticleDate;
                    case NotificationType.Filling: return CreatedDate;
                    case NotificationType.ContactAdded: return CreatedDate;
                    case NotificationType.Reminder: return ReminderDate;
                    case NotificationType.SharedDocument: return SharingDate;
                    default: return null;
                }
            }
        }

        /// <summary>
        /// Reading this getter can change ItemTypeDef. For a non-Reminder row with a HomeItemId, an
        /// item type is raised to its folder type before the icon is built. DisplaySentence and tap
        /// navigation read that same ItemTypeDef afterwards.
        /// </summary>
        public FFImageLoading.Svg.Forms.SvgImageSource SvgSource
        {
            get {
                if (!string.IsNullOrEmpty(HomeItemId) && NotificationType != NotificationType.Reminder)
                {
                   CheckIfParentSvgMustBeShown();
                }

                if (NotificationType == NotificationType.ContactAdded)
                {
                    // Every ContactAdded row uses the same fixed avatar and takes only the first
                    // element of the returned tuple.
                    return SvgHelper.CreateAvatarSvg("avatar_000.svg").Item1;
                }

                return SvgHelper.CreateHomeItemSvg(ItemTypeDef, ColorValue);
            }
        }

        /// <summary>
        /// Maps an item kind to its singular display text, so that folders and their items share a
        /// word. Scan is resolved once more through the scanned item type with null as the next
        /// scan type, so the recursion stops after one step. Unmapped kinds give an empty string.
        /// </summary>
        private string _GetItemTypeNotificationString(HomeItemType? homeItemType, HomeItemType? scanItemType = null)
        {
            switch (homeItemType)
            {
                case HomeItemType.FlashCardFolder:
                    return AppResources.SingleFlashCardText;
                case HomeItemType.NoteFolder:
                    return AppResources.SingleNoteText;
                case HomeItemType.CardFolder:
                    return AppResources.SingleCardText;
                case HomeItemType.FlashCardDeck:
                    return AppResources.SingleFlashCardText;
                case HomeItemType.NoteItem:
                    return AppResources.SingleNoteText;
                case HomeItemType.MemoItem:
                    return AppResources.SingleMemoText;
                case HomeItemType.Memo:
                    return AppResources.SingleMemoText;
                case HomeItemType.CalendarPage:
                    return AppResources.SingleCalendarPageText;
                case HomeItemType.CalendarWorkweek:
                    return AppResources.SingleCalendarPageText;
                case HomeItemType.CardItem:
                    return AppResources.SingleCardText;
                case HomeItemType.Scan:
                    return _GetItemTypeNotificationString(scanItemType, null);
                default:
                    return string.Empty;
            }

        }

        /// <summary>
        /// Returns LinkUrl unchanged.
        /// </summary>
        public string LinkWithLocale => LinkUrl;

        /// <summary>
        /// When LinkUrl contains the site prefix, it removes the first prefix-length characters and
        /// puts the prefix, Locale and a slash back in front. This rewrites LinkUrl itself as well
        /// as returning it.
        /// </summary>
        private string CreateLinkWithLanguage()
        {
            if (LinkUrl.Contains("https://www.notebook-app.example/"))
            {
                LinkUrl = LinkUrl.Remove(0, "https://www.notebook-app.example/".Length); // remove url string
                LinkUrl = "https://www.notebook-app.example/" + Locale + "/" + LinkUrl; // add locale there instead
            }
            return LinkUrl;
        }

        /// <summary>
        /// Repeats the guard from SvgSource. It maps NoteItem to NoteFolder, CardItem to
        /// CardFolder, and FlashCard and FlashCardDeck to FlashCardFolder. Other kinds keep their
        /// type.
        /// </summary>
        private void CheckIfParentSvgMustBeShown()
        {
            if (!string.IsNullOrEmpty(HomeItemId) && NotificationType != NotificationType.Reminder)
            {
                switch (ItemTypeDef)
                {
                    case HomeItemType.NoteItem:
                        ItemTypeDef = HomeItemType.NoteFolder;
                        break;
                    case HomeItemType.CardItem:
                        ItemTypeDef = HomeItemType.CardFolder;
                        break;
                    case HomeItemType.FlashCard:
                        ItemTypeDef = HomeItemType.FlashCardFolder;
                        break;
                    case HomeItemType.FlashCardDeck:
                        ItemTypeDef = HomeItemType.FlashCardFolder;
                        break;
                }
            }
        }
        #endregion

        #region Reminder properties
        public string ReminderId { get; set; }

        public int PageNumber { get; set; }

        #endregion

        #region Scan document properties
        /// <summary>
        /// The color value is passed with ItemTypeDef to SvgHelper.CreateHomeItemSvg to tint the
        /// item icon.
        /// </summary>
        public int? ColorValue { get; set; } //we use type use in svg helper

        public DateTimeOffset? SharingDate { get; set; }

        public DateTimeOffset? ScanDate { get; set; }

        public string FolderTitle { get; set; }

        public DateTimeOffset? ReminderDate { get; set; }

        public string HomeItemId { get; set; }

        #endregion

        #region Contact added

        public DateTimeOffset? ContactDate { get; set; }
        #endregion
    }
}
