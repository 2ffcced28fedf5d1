/*
 * Drives the notification list screen. On initialization it builds three filter entries and fills
 * Items with all notifications from NotificationService, newest first. Tapping a filter reruns
 * that filter's loader and replaces Items. GetNotificationViewModelList turns the five lists of a
 * CompleteNotificationDTO into NotificationViewModel rows, each tagged with a NotificationType.
 * When the screen is opened fresh from a local notification, the type and id passed in the
 * navigation parameters are resolved into a row that then takes the same path as a user tap.
 */
using mobile_handler.Domain.Models.Attributes;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using static Meldaza.BlockingBase;
using main_shared.ModelsDTO.Notification;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// Filter rows and notification rows are both exposed as whole lists. Each refresh assigns a
    /// new list instead of changing the old one, so SetProperty sees a new reference and raises a
    /// change.
    /// </summary>
    public class NotificationCenterViewModel : ViewModelBase
    {
        /// <summary>
        /// Both commands are created before any navigation callback runs. Items starts empty rather
        /// than null, so the reminder lookup in HandleLocalNotificationAsync can call
        /// FirstOrDefault on it safely.
        /// </summary>
        public NotificationCenterViewModel(INavigationService navigationService)
           : base(navigationService)
        {
            FilterItemTappedCommand = new XCommand<NotificationFilterItem>(OnFilterItemTappedCommand);
            ItemTappedCommand = new XCommand<NotificationViewModel>(OnItemTappedCommand);

            Items = new List<NotificationViewModel>();
        }

        #region Commands

        public ICommand FilterItemTappedCommand { get; }

        public ICommand ItemTappedCommand { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the three filter entries built by CreateItemSource. OnFilterItemTappedCommand
        /// keeps exactly one of them selected.
        /// </summary>
        private List<NotificationFilterItem> _filterItems;
        public List<NotificationFilterItem> FilterItems
        {
            get => _filterItems;
            set => SetProperty(ref _filterItems, value);
        }

        /// <summary>
        /// Rows shown in the list. A filter tap or initialization replaces the whole list.
        /// </summary>
        private List<NotificationViewModel> _items;
        public List<NotificationViewModel> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        #endregion

        /// <summary>
        /// The filters are built before the service call, so the filter bar exists even when the
        /// call returns null. In that case Items keeps its previous value, which is the empty list
        /// from the constructor on first load.
        /// </summary>
        protected async override Task OnInitializeAsync(INavigationParameters parameters)
        {
            CreateItemSource();
            CompleteNotificationDTO notifications = await NotificationService.GetCompleteListOfNotification();
            if (notifications != null)
            {
                var notificationViewModels = GetNotificationViewModelList(notifications);
                // Sorting is by NotificationDate descending, so the newest rows come first. A row
                // whose date is null counts as lower than any date and therefore ends up last. For
                // example, dates of 3 May, null and 5 May are ordered as 5 May, 3 May, null.
                Items = new List<NotificationViewModel>(notificationViewModels.OrderByDescending(x => x.NotificationDate));
            }
        }

        /// <summary>
        /// The screen asks for synchronization, and the work is handed to SynchronisationService
        /// for the notification view type. Its boolean result and the cancellation token are passed
        /// back unchanged.
        /// </summary>
        protected override bool SynchronizationRequired => true;

        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
            => SynchronisationService.SynchronisationViewAsync(SynchroViewType.Notification, cancellationToken);

        protected async override Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // Only a fresh navigation (NavigationMode.New) is handled, so coming back to this
            // screen from a page pushed on top does not replay the local notification.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // Manage local notification
                var notificationType = parameters.GetValue<MobileLocalNotificationType>("LocalNotificationType");
                var notificationId = parameters.GetValue<string>("LocalNotificationId");
                // The notification type and id are passed through ExecuteBlocking into
                // HandleLocalNotificationAsync.
                await ExecuteBlocking(HandleLocalNotificationAsync, notificationType, notificationId);
            }
        }

        /// <summary>
        /// Turns a local notification into either a direct navigation (calendar events) or a row
        /// for OnItemTappedCommand (notes, cards, flash card folders and memos). If the reminder
        /// lookup returns null, or the type matches no case, viewModel stays null and nothing
        /// happens.
        /// </summary>
        private async Task HandleLocalNotificationAsync(MobileLocalNotificationType notificationType, string notificationId)
        {
            NotificationViewModel viewModel = null;

            switch (notificationType)
            {
                case MobileLocalNotificationType.ReminderNote:
                    var reminderNote = ReminderService.GetReminderNotePage(notificationId);
                    if (reminderNote != null)
                    {
                        viewModel = new NotificationViewModel()
                        {
                            HomeItemId = reminderNote.NoteId,
                            NotificationType = NotificationType.Reminder,
                            ItemTypeDef = HomeItemType.Note,
                        };
                    }

                    break;
                case MobileLocalNotificationType.ReminderCalendarEvent:
                    // Calendar reminders are found in the rows already loaded, matched by
                    // ReminderId. If no loaded row has that id, the method returns without
                    // navigating.
                    var currentNotification = Items.FirstOrDefault(x => x.ReminderId == notificationId);

                    if (currentNotification == null)
                    {
                        return;
                    }

                    // The row's HomeItemId is used as the event id, and the event is always
                    // fetched as a normal calendar event.
                    var currentEvent = await CalendarEventService.GetCalendarEvent(currentNotification.HomeItemId, CalendarType.Normal);

                    if (currentEvent != null)
                    {
                        NavigationParameters navigationParameters = new NavigationParameters();

                        navigationParameters.Add("EventId", currentEvent.Id);
                        navigationParameters.Add("EventType", currentEvent.Type);
                        // The event page is opened read-only.
                        navigationParameters.Add(IsReadOnlyWorkflowParameter, true);

                        await NavigationService.NavigateAsync(nameof(CalendarEventViewModel), navigationParameters);
                    }

                    break;
                case MobileLocalNotificationType.ReminderCard:
                    var reminderCard = ReminderService.GetReminderCardPage(notificationId);
                    if (reminderCard != null)
                    {
                        viewModel = new NotificationViewModel()
                        {
                            HomeItemId = reminderCard.CardId,
                            NotificationType = NotificationType.Reminder,
                            ItemTypeDef = HomeItemType.Card
                        };
                    }
                    break;
                case MobileLocalNotificationType.ReminderFlashCardFolder:
                    var reminderCardFolder = ReminderService.GetReminderFlashCardFolder(notificationId);
                    if (reminderCardFolder != null)
                    {
                        viewModel = new NotificationViewModel()
                        {
                            HomeItemId = reminderCardFolder.Id,
                            NotificationType = NotificationType.Reminder,
                            ItemTypeDef = HomeItemType.FlashCardFolder
                        };
                    }

                    break;
                case MobileLocalNotificationType.ReminderMemo:
                    var reminderMemo = ReminderService.GetReminderMemoPage(notificationId);
                    if (reminderMemo != null)
                    {
                        viewModel = new NotificationViewModel()
                        {
                            HomeItemId = reminderMemo.Id,
                            NotificationType = NotificationType.Reminder,
                            ItemTypeDef = HomeItemType.MemoItem
                        };
                    }

                    break;
            }

            // The row created here carries only HomeItemId, the Reminder type and the item type.
            // That is enough for the Reminder branch of OnItemTappedCommand.
            if (viewModel != null)
            {
                await OnItemTappedCommand(viewModel);
            }
        }

        /// <summary>
        /// Chooses a destination from the row's NotificationType. The HomeItemId is first looked up
        /// through HomeItemService to set isSvgitem.
        /// </summary>
        private async Task OnItemTappedCommand(NotificationViewModel item)
        {
            // NAVIGATION RELATED TO ID
            var isSvgitem = false;

            // With an empty HomeItemId no lookup is made, and isSvgitem stays false.
            if (!string.IsNullOrEmpty(item.HomeItemId))
            {
                var svgItem = await HomeItemService.GetHomeItemDTO(item.HomeItemId);

                // isSvgitem becomes true only when the item exists and is not a workflow.
                if (svgItem != null && !svgItem.IsWorkflow)
                {
                    isSvgitem = true;
                }
            }

            // Reminder and SharedDocument rows go to the document only while isSvgitem is false.
            // That is when the id is empty, the lookup returns null, or the item is a workflow.
            // News and Filling rows match no case, so tapping them does nothing.
            switch (item.NotificationType)
            {
                case NotificationType.Reminder:
                case NotificationType.SharedDocument:
                    if (!isSvgitem)
                    {
                        // A row with no item type is opened as HomeItemType.HomeDirectory.
                        await DocumentNavigationHelper.NavigationToDocument(NavigationService, item.ItemTypeDef ?? HomeItemType.HomeDirectory, item.HomeItemId);
                    }

                    break;
                // ContactAdded rows open the contact page with a minimal contact object built from
                // the row's id and name, and the page is editable because the read-only flag is
                // false.
                case NotificationType.ContactAdded:
                    await NavigationService.NavigateAsync(nameof(ContactViewModel), new NavigationParameters()
                    {
                        { nameof(ContactViewModel.Contact), new oauth_shared.Services.OpenAPI.v3.ContactDTO()
                            {
                                ContactID = item.ContactId,
                                PseudoName = item.ContactName,
                            }
                        },
                        { ViewModelBase.IsReadOnlyWorkflowParameter, false}
                    });
                    break;
            }
        }

        /// <summary>
        /// Builds the three filters, with "all" selected first. Each filter holds an async loader:
        /// all notifications, reminders only, or all notifications without reminders. The list is
        /// rebuilt on every initialization, so selection returns to "all".
        /// </summary>
        private void CreateItemSource()
        {
            FilterItems = new List<NotificationFilterItem>
            {
                new NotificationFilterItem
                {
                    // Matches the initial Items from OnInitializeAsync, which also loads the full
                    // list.
                    Title = AppResources.NotificationCenterPageFilterAll,
                    AssociatedActionAsync = () => GetNotificationsToItemSource(true),
                    IsSelected = true,
                },
                new NotificationFilterItem
                {
                    Title = AppResources.StringReminders,
                    AssociatedActionAsync = () => GetReminderNotifications(),
                    IsSelected = false
                },
                new NotificationFilterItem
                {
                    Title = AppResources.NotificationCenterPageFilterNotifications,
                    AssociatedActionAsync = () => GetNotificationsToItemSource(false),
                    IsSelected = false
                }
            };
        }

        /// <summary>
        /// Fetches the full notification set again each time it is called. With withReminders
        /// false, Reminder rows are dropped: 2 news rows plus 3 reminders give 2 rows. A null
        /// response gives an empty list. The result is unsorted, and the caller sorts it.
        /// </summary>
        private async Task<List<NotificationViewModel>> GetNotificationsToItemSource(bool withReminders)
        {
            var res = new List<NotificationViewModel>();
            CompleteNotificationDTO notifications = await NotificationService.GetCompleteListOfNotification();
            if (notifications != null)
            {
                return GetNotificationViewModelList(notifications)
                    .Where(x => withReminders || x.NotificationType != NotificationType.Reminder)
                    .ToList();
            }
            return res;
        }

        /// <summary>
        /// The reminders filter uses its own service call rather than filtering the complete set.
        /// Each DTO is copied field by field into a Reminder row, the same way as the reminder
        /// block of GetNotificationViewModelList. A null response gives an empty list.
        /// </summary>
        private async Task<List<NotificationViewModel>> GetReminderNotifications()
        {
            var res = new List<NotificationViewModel>();
            IEnumerable<ReminderNotificationDTO> notifications = await NotificationService.GetReminderNotifications();
            if(notifications != null)
            {
                foreach (var reminderNotification in notifications)
                {
                    NotificationViewModel notification = new NotificationViewModel();
                    notification.NotificationType = NotificationType.Reminder;
                    notification.ReminderId = reminderNotification.ReminderId;
                    notification.Title = reminderNotification.Title;
                    notification.ItemTypeDef = reminderNotification.ItemTypeDef;
                    notification.HomeItemId = reminderNotification.HomeItemId;
                    notification.ColorValue = reminderNotification.ColorValue;
                    notification.ReminderDate = reminderNotification.ReminderDate;
                    notification.PageNumber = reminderNotification.PageNumber;
                    res.Add(notification);
                }
            }
            return res;
        }

        /// <summary>
        /// Adds rows in a fixed order: news, reminders, scans, contacts added, then shared
        /// documents. A null sub-list is skipped. Callers reorder the rows by date afterwards.
        /// </summary>
        private List<NotificationViewModel> GetNotificationViewModelList(CompleteNotificationDTO notifications)
        {
            var listViewModels = new List<NotificationViewModel>();
            
            if (notifications.listNewsNotification != null)
                foreach (var sharedDocument in notifications.listNewsNotification)
                {
                    NotificationViewModel notification = new NotificationViewModel();
                    // News rows take their date from ArticleDate and their image from
                    // BlobThumbnailId through NotificationViewModel.
                    notification.NotificationType = NotificationType.News;
                    notification.Id = sharedDocument.GlobalnotificationId;
                    notification.Title = sharedDocument.Title;
                    notification.Sentence = sharedDocument.Sentence;
                    notification.Locale = sharedDocument.Locale;
                    notification.ArticleDate = sharedDocument.ArticleDate;
                    notification.LinkUrl = sharedDocument.LinkUrl;
                    notification.BlobThumbnailId = sharedDocument.BlobThumbnailId;
                    listViewModels.Add(notification);
                }

            if (notifications.listReminderNotification != null)
                foreach (var reminderNotification in notifications.listReminderNotification)
                {
                    NotificationViewModel notification = new NotificationViewModel();
                    notification.NotificationType = NotificationType.Reminder;
                    notification.ReminderId = reminderNotification.ReminderId;
                    notification.Title = reminderNotification.Title;
                    notification.ItemTypeDef = reminderNotification.ItemTypeDef;
                    notification.HomeItemId = reminderNotification.HomeItemId;
                    notification.ColorValue = reminderNotification.ColorValue;
                    notification.ReminderDate = reminderNotification.ReminderDate;
                    notification.PageNumber = reminderNotification.PageNumber;
                    listViewModels.Add(notification);
                }

            if (notifications.listScanNotification != null)
                foreach (var scanNotification in notifications.listScanNotification)
                {
                    NotificationViewModel notification = new NotificationViewModel();
                    // Scan results are tagged Filling. ScaneitemTypeDef keeps the scanned item
                    // type, and NotificationViewModel uses it when ItemTypeDef is Scan.
                    notification.NotificationType = NotificationType.Filling;
                    notification.HomeItemId = scanNotification.HomeItemId;
                    notification.ItemTypeDef = scanNotification.ItemTypeDef;
                    notification.CreatedDate = scanNotification.CreatedDate;
                    notification.ColorValue = scanNotification.ColorValue;
                    notification.FolderTitle = scanNotification.FolderTitle;
                    notification.ScaneitemTypeDef = scanNotification.ScanItemTypeDef;
                    listViewModels.Add(notification);
                }

            if (notifications.listSharingContactNotification != null)
                foreach (var shareContactNotification in notifications.listSharingContactNotification)

                {
                    NotificationViewModel notification = new NotificationViewModel();
                    // Contact rows carry only the contact id, name and created date, and ContactId
                    // also serves as their ImageId.
                    notification.NotificationType = NotificationType.ContactAdded;
                    notification.ContactId = shareContactNotification.ContactId;
                    notification.ContactName = shareContactNotification.ContactName;
                    notification.CreatedDate = shareContactNotification.CreatedDate;
                    listViewModels.Add(notification);
                }

            if (notifications.listSharingDocumentlNotification != null)
                foreach (var sharedDocument in notifications.listSharingDocumentlNotification)
                {
                    NotificationViewModel notification = new NotificationViewModel();
                    // Shared-document rows are dated by SharingDate. HomeItemId is not copied
                    // here, so a tap on such a row reaches navigation with the row's HomeItemId
                    // unset.
                    notification.NotificationType = NotificationType.SharedDocument;
                    notification.ContactId = sharedDocument.ContactId;
                    notification.ContactName = sharedDocument.ContactName;
                    notification.ItemTypeDef = sharedDocument.ItemTypeDef;
                    notification.ColorValue = sharedDocument.ColorValue;
                    notification.SharingDate = sharedDocument.SharingDate;
                    listViewModels.Add(notification);
                }
            return listViewModels;
        }

        /// <summary>
        /// Marks the tapped filter as selected, awaits its loader, and replaces Items with the
        /// result sorted by NotificationDate descending, with null dates last.
        /// </summary>
        private async Task OnFilterItemTappedCommand(NotificationFilterItem filter)
        {
            // All entries are cleared first, so only the tapped filter stays selected even if it
            // was already selected.
            FilterItems.ForEach(x => x.IsSelected = false);
            filter.IsSelected = true;

            // GET LIST
            var notificationViewModels = await filter.AssociatedActionAsync?.Invoke();

            // FILL ITEM SOURCE 
            Items = new List<NotificationViewModel>(notificationViewModels
                .OrderByDescending(x => x.NotificationDate));
        }
    }
}
