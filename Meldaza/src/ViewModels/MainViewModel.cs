/*
 * Drives the home screen: a sortable, category-filtered list of root folders and a calendar tab.
 * It also routes notifications, scan results and deep-link actions to other pages. Category
 * options and counts come from MainPageService. Choosing a category sets FilterSelected, whose
 * setter rebuilds Items and rechecks the progress feature; the selected sort option orders Items.
 * The constructor subscribes to aggregator events and model watchers, so notifications and data
 * changes arrive as callbacks outside the page flow. The calendar is built lazily on the first
 * calendar command, after a calendar sync, and only after that do SelectedDate changes open the
 * scheduler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Prism.Navigation;
using System.Windows.Input;
using Meldaza.Views.GeneralPopups;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Views.FilesFolder;
using sync_shared.Services.OpenAPI.v1;
using System.Collections.ObjectModel;
using mobile_handler.Domain.Models.Attributes;
using Xamarin.Forms;
using main_shared.ModelsDTO;
using Prism.Events;
using Meldaza.Views.FlashCards;
using sync_shared.Services;
using main_shared.Domain.Plateform;
using DryIoc;
using main_shared.Domain.Models;
using main_shared.ModelsDTO.Attributes;
using sync_shared.Domain.Models;
using sync_shared.ModelsDTO;
using Prism.AppModel;
using main_shared;
using main_shared.ViewModels;
using mobile_handler.Domain.Platform.Handlers;
using mobile_handler.Domain.Services.OneSignal;
using Meldaza.Models.Attributes;
using Meldaza.Services;
using Meldaza.Resx;
using main_shared.Domain.Models.Common;

namespace Meldaza.ViewModels
{
    public partial class MainViewModel : ViewModelBase, IPageLifecycleAware
    {
        /// <summary>
        /// Tokens returned by the aggregator subscriptions made in the constructor; each handler
        /// forwards its payload to a Process method of this class.
        /// </summary>
        private readonly SubscriptionToken _notificationSubscription;
        private readonly SubscriptionToken _newContactFromLinkSubscription;
        private readonly SubscriptionToken _pendingNotificationSubscription;
        private readonly SubscriptionToken _newScanNotificationSubscription;
        private readonly SubscriptionToken _newOneSignalActionFromLinkSubscription;

        /// <summary>
        /// Navigation parameter keys. The welcome, welcome-back and migration keys are read in
        /// OnInitializeAsync; the refresh, agenda and rename keys on back navigation in
        /// OnNavigatedToAsync; IsRestart in both OnNavigatedToAsync and OnSynchronizeAsync.
        /// </summary>
        public const string WelcomeParameter = "Welcome";
        public const string WelcomeBackParameter = "WelcomeBack";
        public const string RefreshCalendarEventsReturnParameter = "RefreshCalendar";
        public const string RefreshUserReturnParameter = "RefreshUser";
        public const string AgendaParameter = "Agenda";
        public const string AgendaRenamed = "AgendaRenamed";
        public const string IsMigration = "IsMigartionVisible";
        public const string IsRestart = "IsRestart";

        /// <summary>
        /// Wires each command to its handler, registers model watchers and event subscriptions,
        /// then prepares the context menus, calendar data and sort options. The sort options must
        /// exist before any refresh, because RefreshItemsCollection and the back-navigation path
        /// read _selectedSort.Data. The first option, newest first, starts out selected, and the
        /// files tab is the initial tab.
        /// </summary>
        public MainViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            this.SortCommand = new XCommand(this.OnSortCommand);
            this.FilterCommand = new XCommand(this.OnFilterCommand);
            this.FilesCommand = new XCommand(this.OnFilesCommand);
            this.CalendarCommand = new XCommand(this.OnCalendarCommand);
            this.ScanCommand = new XCommand(this.OnScanCommand);
            this.ShowProgressCommand = new XCommand(this.OnShowProgressCommand);
            this.AddFolderCommand = new XCommand(this.OnAddFolderCommand);
            this.CloseWelcomeMessageCommand = new XCommand(this.OnCloseWelcomeMessageCommand);
            this.SearchTappedCommand = new XCommand(this.OnSearchTappedCommand);
            this.OpenYearPopupCommand = new XCommand(this.OnOpenYearPopupCommand);
            this.SwitchAgendaCommand = new XCommand(this.OnSwitchAgendaCommand);
            this.UserProfileCommand = new XCommand(this.OnUserProfileCommand);
            this.OpenNotificationsCommand = new XCommand(this.OnOpenNotificationsCommand);

            this.IsFilesTabSelected = true;

            // A root-folder change re-runs the item refresh through OnReOrderItems. A category
            // change goes to OnCategoryChanged, with null passed as the category. The listed home
            // item types are handed to WatchScannedPages.
            this.WatchRootFolder(OnReOrderItems);
            this.Watch(() => this.Items);
            this.WatchCategory(null, this.OnCategoryChanged);
            this.WatchScannedPages(new[]  { 
                HomeItemType.NoteItem,  
                HomeItemType.CardItem, 
                HomeItemType.FlashcardItem,
                HomeItemType.MemoItem,
                HomeItemType.DairyPageScanItem
            });

            // Each handler only unpacks its payload and defers to the matching Process method,
            // which decides what to show or where to navigate.
            _notificationSubscription = eventAggregator.GetEvent<NotificationEvent>().Subscribe(payload =>
            {
                this.ProcessNotification(payload.NotificationType, payload.NotificationId);
            });

            _newContactFromLinkSubscription = eventAggregator.GetEvent<NewContactFromLinkEvent>().Subscribe(payload =>
            {
                this.ProcessNewContactFromLink(payload.ContactName, payload.Status);
            });

            _pendingNotificationSubscription = eventAggregator.GetEvent<PendingNotificationEvent>().Subscribe(payload =>
            {
                this.ProcessPendingNotification();
            });

            _newScanNotificationSubscription = eventAggregator.GetEvent<NewScanNotificationEvent>().Subscribe(payload =>
            {
                this.ProcessNewScanNotification(payload.FolderID, payload.Title, payload.Type);
            });

            _newOneSignalActionFromLinkSubscription = eventAggregator.GetEvent<NewOneSignalActionFromLinkEvent>().Subscribe(payload =>
            {
                this.ProcessNewOneSignalActionFromLink(payload.ActionType, payload.NSUrl);
            });

            // Built before any item exists so that CreateItemViewModel can hand this same instance
            // to every item; reading ActiveFilter before a filter is chosen dereferences a null
            // FilterSelected.
            this.ItemPayloadDelegate = new ItemPayload(() => this.FilterSelected.Data);
            // Built from a flashcard-folder menu and a note-and-card-folder menu;
            // CreateDefaultItemViewModel hands its DisplayItemOptions to each item as the options
            // action.
            this.DefaultContextActionHelper = new FolderItemContextActionHelper(
                this.PopupNavigationService,
                new FlashCardFolderShortContextActionMenu(this.PopupNavigationService, false),
                new NoteAndCardFolderContextActionMenu(this.PopupNavigationService, navigationService, false));
            this.CalendarData = new CalendarDataManagment();
            this._sortingOptions = this.CreateFilterOptions();
            this._selectedSort = this._sortingOptions[0];
            this._selectedSort.Selected = true;
            this._newNotifications = false;
            this._isStartScanPages = false;
        }

        /// <summary>
        /// True only when the user has toggled progress on and the current filter supports it. The
        /// Items setter, OnFilterCommand and OnShowProgressCommand copy this value onto each item.
        /// </summary>
        public bool IsProgressVisible => this.IsUserAllowingProgressVisibility && this.IsProgressEnabled;

        private ObservableCollection<FolderItemViewModel<ItemPayload>> _items;
        public ObservableCollection<FolderItemViewModel<ItemPayload>> Items
        {
            get => this._items;
            private set
            {
                // A new collection gets the current progress flag pushed onto every item, so lists
                // built by RefreshItemsCollection or ProcessSortCondition match the toggle right
                // away.
                if (this.SetProperty(ref this._items, value))
                {
                    if (value != null)
                    {
                        foreach (var item in this.Items)
                        {
                            item.IsProgressVisible = this.IsProgressVisible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Options shown by the filter popup, rebuilt by RefreshCategories; RefreshCategory updates
        /// counts on these same objects in place.
        /// </summary>
        private OptionsPopupItem<CategoryType>[] _availableCategories;

        private OptionsPopupItem<CategoryType> _filterSelected;
        /// <summary>
        /// Setting a different option moves the Selected mark from the old option to the new one,
        /// then starts a blocking refresh of Items and of the progress check without waiting for
        /// it. The setter returns before that work ends, and OnInitializeAsync and ReloadFilePart
        /// also call both refreshes directly.
        /// </summary>
        public OptionsPopupItem<CategoryType> FilterSelected
        {
            get => this._filterSelected;
            set
            {
                var previousValue = this._filterSelected;
                if (this.SetProperty(ref this._filterSelected, value))
                {
                    this.RaisePropertiesChanged(nameof(this.IsProductFilterApplied));

                    if (previousValue != null)
                    {
                        previousValue.Selected = false;
                    }

                    this._filterSelected.Selected = true;

                    this.ExecuteBlocking(async () =>
                    {
                        await this.RefreshItemsCollection();
                        await this.CheckProgressApi();
                    }).DoAwait();
                }
            }
        }

        /// <summary>
        /// Marks the application and then its main page as initialized each time the page appears.
        /// OnNavigatedToAsync defers startup notification handling through
        /// ApplicationInitializedController.ExecuteOnceMainInitialized, alongside the main mark set
        /// here. Any exception from these calls is caught and dropped.
        /// </summary>
        public async void OnAppearing()
        {
            try
            {
                await ApplicationInitializedController.MarkApplicationAsInitialized();
                await ApplicationInitializedController.MarkApplicationMainAsInitialized();
            }
            catch (Exception e)
            {

            }
        }

        public void OnDisappearing()
        {

        }

        UserProfileViewModel _user;

        /// <summary>
        /// Rebuilt through UserProfileViewModel.Create at initialization and whenever a back
        /// navigation carries RefreshUserReturnParameter.
        /// </summary>
        public UserProfileViewModel User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        private bool _isUserAllowingProgressVisibility;
        public bool IsUserAllowingProgressVisibility
        {
            get => this._isUserAllowingProgressVisibility;
            set
            {
                this.SetProperty(ref this._isUserAllowingProgressVisibility, value);
            }
        }

        private bool _isProgressApiEnabled;
        /// <summary>
        /// Needs the last CheckProgressApi result and a Notes, Cards or FlashCards filter; with All
        /// items or any other category it is false whatever the check returned.
        /// </summary>
        public bool IsProgressEnabled => this._isProgressApiEnabled
                        && this.FilterSelected != null
                        && (this.FilterSelected.Data == CategoryType.Cards
                            || this.FilterSelected.Data == CategoryType.Notes
                            || this.FilterSelected.Data == CategoryType.FlashCards);

        private bool _isWelcomeSignVisible;

        public bool IsWelcomeSignVisible
        {
            get => _isWelcomeSignVisible;
            set => SetProperty(ref _isWelcomeSignVisible, value);
        }

        private bool _isMigrationPopUpVisible;
        public bool IsMigrationPopUpVisible
        {
            get => _isMigrationPopUpVisible;
            set => SetProperty(ref _isMigrationPopUpVisible, value);
        }

        private bool _newNotifications;

        /// <summary>
        /// Badge flag for the notification button. It is raised when the synchronisation service
        /// reports a pending sharing notification or after a camera session, and cleared in
        /// OnOpenNotificationsCommand.
        /// </summary>
        public bool NewNotifications
        {
            get => _newNotifications;
            set => SetProperty(ref _newNotifications, value);
        }

        private bool _isStartScanPages;

        /// <summary>
        /// Set when the camera opens from OnScanCommand; the next OnReloadAsync turns it into
        /// NewNotifications and clears it.
        /// </summary>
        public bool IsStartScanPages
        {
            get => _isStartScanPages;
            set => SetProperty(ref _isStartScanPages, value);
        }

        private string _welcomeMessage;

        public string WelcomeMessage
        {
            get => _welcomeMessage;
            set => SetProperty(ref _welcomeMessage, value);
        }

        private bool _isFilesTabSelected;

        public bool IsFilesTabSelected
        {
            get => _isFilesTabSelected;
            set => SetProperty(ref _isFilesTabSelected, value);
        }

        public ItemPayload ItemPayloadDelegate { get; }

        private CalendarDataManagment _calendarData;
        public CalendarDataManagment CalendarData
        {
            get => _calendarData;
            set => SetProperty(ref _calendarData, value);
        }

        DateTime? _selectedDate;
        /// <summary>
        /// Picking a date opens the scheduler with the calendar data and that date, but only once
        /// the calendar is initialized. After the navigation completes, RestoreSelectedDate is
        /// handed to DoAwait. Its reset to null comes back through this setter and stops at the
        /// HasValue check, so no second navigation starts.
        /// </summary>
        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (SetProperty(ref _selectedDate, value))
                {
                    if (_isCalendarInitialized == false || value.HasValue == false)
                    {
                        return;
                    }

                    var parameters = new NavigationParameters
                    {
                        { nameof(CalendarData), CalendarData },
                        { nameof(SelectedDate), SelectedDate }
                    };
                    NavigationService.NavigateAsync(nameof(CalendarSchedulerViewModel), parameters).DoAwait(null, null, RestoreSelectedDate);
                }
            }
        }

        /// <summary>
        /// Clears the date on the main thread, so picking the same day again counts as a change and
        /// navigates again.
        /// </summary>
        void RestoreSelectedDate()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SelectedDate = null;
            });
        }

        private DateTime _actualDate;
        /// <summary>
        /// Each change loads that date's month events through CalendarData inside a blocking
        /// operation that is not awaited; InitializeCalendar and the year popup both change the
        /// date this way.
        /// </summary>
        public DateTime ActualDate
        {
            get => _actualDate;
            set
            {
                if (SetProperty(ref _actualDate, value))
                {
                    ExecuteBlocking(CalendarData.LoadCalendarMonthEvents, value).DoAwait();
                }
            }
        }

        private List<MonthItem> _months;

        /// <summary>
        /// Filled by CreateMonthList during InitializeCalendar.
        /// </summary>
        public List<MonthItem> Months
        {
            get => _months;
            set => SetProperty(ref _months, value);
        }

        private MonthItem _selectedMonth;

        public MonthItem SelectedMonth
        {
            get => _selectedMonth;
            set => SetProperty(ref _selectedMonth, value);
        }

        /// <summary>
        /// Categories whose list is the full home list narrowed to one folder type in
        /// RefreshItemsCollection; All items takes the unfiltered list, and every other category
        /// leaves Items as it is.
        /// </summary>
        public bool IsProductFilterApplied => this.FilterSelected != null
            && (this.FilterSelected.Data == CategoryType.DairyPages
                || this.FilterSelected.Data == CategoryType.FlashCards
                || this.FilterSelected.Data == CategoryType.Memos
                || this.FilterSelected.Data == CategoryType.Notes
                || this.FilterSelected.Data == CategoryType.Cards);

        public ICommand FilterCommand { get; }

        public ICommand AddFolderCommand { get; }

        public ICommand ShowProgressCommand { get; }
        public ICommand OpenYearPopupCommand { get; }

        public ICommand SortCommand { get; }

        public ICommand ScanCommand { get; }

        public ICommand FilesCommand { get; }
        public ICommand CalendarCommand { get; }
        public ICommand CloseWelcomeMessageCommand { get; }

        public ICommand SearchTappedCommand { get; }
        public ICommand SwitchAgendaCommand { get; }

        public ICommand UserProfileCommand { get; }

        public ICommand OpenNotificationsCommand { get; }

        protected FolderItemContextActionHelper DefaultContextActionHelper { get; }

        /// <summary>
        /// Runs on first navigation. Order matters: categories are loaded before
        /// RefreshItemsCollection and CheckProgressApi, which both read FilterSelected, and the
        /// profile is built only after the list is ready.
        /// </summary>
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            // The shared services keep the app's language (the account options show it); they
            // take it once their camera text is stored.
            TranslationServices.CamTargetMarkerText = AppResources.StringCamTargetMarkerText;
            await TranslationServices.SetLanguageAsync(LanguageHelper.CurrentCulture.TwoLetterISOLanguageName);

            // The welcome sign can appear at most once per seven days. If the stored date plus
            // seven days is before now, the stored date moves to today and the sign follows the
            // Welcome parameter. Example: a stored date eight days back passes, while one six days
            // back keeps the sign hidden. The date is written with the invariant short date format
            // and parsed with the invariant culture, so both sides agree. The device settings
            // update shares this weekly window.
            var welcomelast = DateTime.Parse(TranslationServices.WelcomeLastDate, System.Globalization.CultureInfo.InvariantCulture);
            if (welcomelast.AddDays(7) < DateTime.Now)
            {
                TranslationServices.WelcomeLastDate = DateTime.Now.ToString("d", System.Globalization.CultureInfo.InvariantCulture);
                this.IsWelcomeSignVisible = parameters.GetValue<bool>(WelcomeParameter);
                await IOCContainerService.PlatformContainer.Resolve<ISettingsPlatformService>().UpdateDeviceSettingsVersions();
            }
            else
            {
                this.IsWelcomeSignVisible = false;
            }

            // The message text is chosen on every initialization, even when the sign stays hidden.
            this.WelcomeMessage = parameters.GetValue<bool>(WelcomeBackParameter)
                    ? AppResources.MainPageWelcomeBackMessage
                    : AppResources.MainPageWelcomeMessage;

            // RefreshCategories ends by setting FilterSelected, which starts its own unawaited
            // refresh; the two awaited calls below then complete a refresh before the profile is
            // built.
            await this.RefreshCategories();

            await this.RefreshItemsCollection();

            await this.CheckProgressApi();

            User = await UserProfileViewModel.Create(ProfileService, AuthService, BackUpEmailService, ImageService);

            if (this.SynchronisationService.PendingSharingNotification) { NewNotifications = true; }

            // Same seven-day rule as the welcome date, with its own stored date: OneSignal
            // registration and the consent, profile, new-user and first-scan updates are sent at
            // most once per window. The demo note creation is started without await, so the method
            // continues before it finishes.
            var onelast = DateTime.Parse(TranslationServices.OneSignalLastDate, System.Globalization.CultureInfo.InvariantCulture);
            if (onelast.AddDays(7) < DateTime.Now)
            {
                OneSignalService.Registration(AuthService.UserID, AuthService.UserEmailAddress);
                AuthService.GetRGDPOptinsAndUpdateOneSignal(AuthService.UserEmailAddress);
                ProfileService.GetProfileOptionsAndUpdateOneSignal();
                ProfileService.SendNewUserToOneSignal();
                ProfileService.SetFirstScanToOneSignal();
                AnalyticService.TrackOneSignal(AuthService.UserID);
                TranslationServices.OneSignalLastDate = DateTime.Now.ToString("d", System.Globalization.CultureInfo.InvariantCulture);
                CreateDemoNoteIfNeeded().DoAwait();
            }

            // Read last; ShowMigrationPopUpIfNeeded uses this flag to choose between the old-user
            // and new-user welcome popup.
            IsMigrationPopUpVisible = parameters.GetValue<bool>(IsMigration);
        }

        /// <summary>
        /// Category titles come from localized resources, so a culture change rebuilds the options,
        /// and RefreshCategories keeps the current filter by matching its category.
        /// </summary>
        protected override void OnClutureChanged()
        {
            this.RefreshCategories().DoAwait();
        }

        /// <summary>
        /// A change tied to one category updates only that option's count. When RefreshCategory
        /// returns null (All items, or a category missing from the list), or no category is given,
        /// the whole option list is rebuilt. For the unfiled, shared and reminder root folders, the
        /// matching item's Count in Items is also updated in place, without rebuilding the list.
        /// </summary>
        private void OnCategoryChanged(ModelChangedDescriptor descriptor)
        {
            if (descriptor.Category.HasValue)
            {
                this.RefreshCategory(descriptor.Category.Value)
                    .DoAwait(
                        count =>
                        {
                            if (count == null)
                            {
                                this.RefreshCategories().DoAwait();
                                return;
                            }

                            if (count.HomeTypeDef == HomeItemType.UnfiledRootFolder || count.HomeTypeDef == HomeItemType.SharedRootFolder || count.HomeTypeDef == HomeItemType.WithReminderRootFolder)
                            {
                                var item = this.Items.FirstOrDefault(x => x.HomeTypeDef == count.HomeTypeDef);

                                if (item != null)
                                {
                                    item.Count = count.Count;
                                }
                            }
                        });
            }
            else
            {
                this.RefreshCategories().DoAwait();
            }
        }

        /// <summary>
        /// A root-folder change re-fetches and re-sorts the whole list inside a blocking operation
        /// that is not awaited.
        /// </summary>
        private void OnReOrderItems()
        {
            this.ExecuteBlocking(this.RefreshItemsCollection).DoAwait();
        }

        /// <summary>
        /// Returns a count for one category and stores it on the matching option. Deleted and
        /// Recent use dedicated count queries and set their own flag. Every other category is
        /// counted by its folder type, which is also recorded as HomeTypeDef so OnCategoryChanged
        /// can find the root item. All items and categories absent from _availableCategories return
        /// null.
        /// </summary>
        private async Task<HomeItemCountDTO> RefreshCategory(CategoryType category)
        {
            if (category == CategoryType.AllItems)
            {
                return null;
            }

            var option = this._availableCategories.FirstOrDefault(c => c.Data == category);

            if (option != null)
            {
                var count = new HomeItemCountDTO();

                if (category == CategoryType.Deleted)
                {
                    count.Count = await this.MainPageService.GetHomeItemCountForDeleted();
                    count.Deleted = true;
                    count.Recent = false;
                }
                else if (category == CategoryType.Recent)
                {
                    count.Count = await this.MainPageService.GetHomeItemCountForRecent();
                    count.Deleted = false;
                    count.Recent = true;
                }
                else
                {
                    count.Count = await this.MainPageService.GetHomeItemCountPerCategory(CategoryHelpers.GetFolderType(category));
                    count.HomeTypeDef = CategoryHelpers.GetFolderType(category);
                    count.Deleted = false;
                    count.Recent = false;
                }


                if (count != null)
                {
                    option.ItemQuantity = count.Count;
                    return count;
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the filter options from the per-category counts: All items first with no count,
        /// then one option per count entry, marked destructive for the deleted entry. The current
        /// filter is kept by matching its category value, since the options are new objects. If
        /// that category is gone, All items is chosen; it is always present because it is added
        /// first. Assigning FilterSelected triggers the item refresh described on its setter.
        /// </summary>
        private async Task RefreshCategories()
        {
            var allHomeItems = await this.MainPageService.ListOfHomeItemsCountPerCategory();

            var options = new List<OptionsPopupItem<CategoryType>>
            {
                new OptionsPopupItem<CategoryType>
                {
                    Title = AppResources.MainPageCategoryAllFiles,
                    Icon = "\uE925",
                    Data = CategoryType.AllItems,
                    ItemQuantity = null,
                }
            };

            foreach (var item in allHomeItems)
            {
                var carg = (CategoryType)CategoryHelpers.GetCategoryType(item);

                options.Add(
                        new OptionsPopupItem<CategoryType>
                        {
                            Title = CategoryHelpers.GetCategoryLabel(carg),
                            Icon = CategoryHelpers.GetCategoryIcon(carg),
                            Data = carg,
                            ItemQuantity = item.Count,
                            IsDestructive = item.Deleted,
                            IsCountVisible = carg != CategoryType.AllItems
                        });
            }

            this._availableCategories = options.ToArray();

            OptionsPopupItem<CategoryType> filter = null;

            var currentFilter = this.FilterSelected;
            if (currentFilter != null)
            {
                filter = this._availableCategories.FirstOrDefault(c => c.Data == currentFilter.Data);
            }

            var defaultOption = filter ?? this._availableCategories.First(c => c.Data == CategoryType.AllItems);

            this.FilterSelected = defaultOption;
        }

        /// <summary>
        /// Asks the synchronisation service to update pending notifications on a worker thread and
        /// raises the badge if a sharing notification is pending; the caller does not wait, and
        /// this method only ever raises the flag.
        /// </summary>
        private void ProcessPendingNotification()
        {
            try
            {
                Task.Run(async () =>
                {
                    await this.SynchronisationService.UpdatePendingNotification();

                    if (this.SynchronisationService.PendingSharingNotification) { NewNotifications = true; }
                });
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Folder id and type of the latest scan notification, written by
        /// ProcessNewScanNotification.
        /// </summary>
        private string _updatedFolderID;
        private HomeItemType _updatedFolderType;
        /// <summary>
        /// Moves the last-scanned mark to the folder that received a scan and shows a toast naming
        /// it. The first item still marked from an earlier scan is cleared first. Memo and
        /// diary-page scans map to their root folders. With a title, flashcard root scans match by
        /// id and others by title; without a title the unfiled root gets the mark. When Items is
        /// null or nothing matches, only the toast appears.
        /// </summary>
        private async void ProcessNewScanNotification(string folderid, string title, HomeItemType type)
        {
            this._updatedFolderID = folderid;
            this._updatedFolderType = type;

            string message = null;
            var lastlyItem = this.Items?.Where(x => x.LastScanUpdated).FirstOrDefault();
            if (lastlyItem != null)
                lastlyItem.LastScanUpdated = false;

            switch (this._updatedFolderType)
            {
                case HomeItemType.MemoRootFolder:
                    var notemo = Items?.Where(x => x.HomeTypeDef == HomeItemType.MemoRootFolder).FirstOrDefault();
                    if (notemo != null)
                        notemo.LastScanUpdated = true;

                    message = string.Format(AppResources.ScanStoredInFolder, AppResources.CategoryMemos);
                    await this.DialogServices.ShowSuccesToast(message);

                    break;

                case HomeItemType.DairyPageItem:
                    var noteitem = Items?.Where(x => x.HomeTypeDef == HomeItemType.DairyPagesRootFolder).FirstOrDefault();
                    if (noteitem != null)
                        noteitem.LastScanUpdated = true;

                    message = string.Format(AppResources.ScanStoredInFolder, AppResources.CategoryDairyPage);
                    await this.DialogServices.ShowSuccesToast(message);
                    break;

                default:
                    // Example: a scan of type NoteRootFolder with title Biology lands here, marks
                    // the item whose Title is Biology, and the toast names Biology.
                    if (title != null)
                    {
                        if (_updatedFolderType == HomeItemType.FlashcardsRootFolder)
                        {
                            var fromRootItem = Items?.Where(x => x.Id == folderid).FirstOrDefault();

                            if (fromRootItem != null)
                                fromRootItem.LastScanUpdated = true;

                            message = string.Format(AppResources.ScanStoredInFolder, title);
                        }
                        else
                        {
                            var fromFolderitem = Items?.Where(x => x.Title == title).FirstOrDefault();

                            if (fromFolderitem != null)
                                fromFolderitem.LastScanUpdated = true;

                            message = string.Format(AppResources.ScanStoredInFolder, title);
                        }
                    }
                    else
                    {
                        var defaultFolder = Items?.Where(x => x.HomeTypeDef == HomeItemType.UnfiledRootFolder).FirstOrDefault();
                        if (defaultFolder != null)
                            defaultFolder.LastScanUpdated = true;

                        message = string.Format(AppResources.ScanStoredInFolder, AppResources.CategoryUnfiled);
                    }

                    await this.DialogServices.ShowSuccesToast(message);
                    break;
            }
        }

        /// <summary>
        /// Routes a local notification: a scan request opens the camera flow, calendar alerts and
        /// reminders open the calendar tab, and any other type opens the notification center with
        /// the type and id as parameters.
        /// </summary>
        private async void ProcessNotification(MobileLocalNotificationType type, string notificationId)
        {
            if (type == MobileLocalNotificationType.OpenScan)
            {
                await this.OnScanCommand();
            }
            else if (type == MobileLocalNotificationType.AlertEvent
                || type == MobileLocalNotificationType.YearlyReminder
                || type == MobileLocalNotificationType.MonthlyReminder)
            {
                // Awaits the calendar command until the sync and the calendar setup finish.
                await this.OnCalendarCommand();
            }
            else
            {
                var parameters = new NavigationParameters
                {
                    { "LocalNotificationType", type },
                    { "LocalNotificationId", notificationId },
                };

                // The navigation is posted to the main thread; if posting throws, the catch starts
                // the same navigation on a worker thread.
                if (this.NavigationService != null)
                {
                    try
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await this.NavigationService.NavigateAsync(nameof(NotificationCenterViewModel), parameters);
                        });
                    }
                    catch (Exception e)
                    {
                        Task.Run(async () =>
                        {
                            return await this.NavigationService.NavigateAsync(nameof(NotificationCenterViewModel), parameters);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Maps a deep-link action to the same handlers the buttons use; OpenLink passes the link's
        /// URL on, and unknown types do nothing.
        /// </summary>
        private async void ProcessNewOneSignalActionFromLink(OneSignalActionType actionType, string NSUrl)
        {
            switch (actionType)
            {
                case mobile_handler.Domain.Models.Attributes.OneSignalActionType.OpenNotificationView:
                    await this.OnOpenNotificationsCommand();
                    break;
                case mobile_handler.Domain.Models.Attributes.OneSignalActionType.OpenCalendarView:
                    await this.OnCalendarCommand();
                    break;
                case mobile_handler.Domain.Models.Attributes.OneSignalActionType.OpenScanView:
                    await this.OnScanCommand();
                    break;
                case mobile_handler.Domain.Models.Attributes.OneSignalActionType.OpenSearchView:
                    await this.OnSearchTappedCommand();
                    break;
                case mobile_handler.Domain.Models.Attributes.OneSignalActionType.OpenProfileView:
                    await this.OnUserProfileCommand();
                    break;
                case mobile_handler.Domain.Models.Attributes.OneSignalActionType.OpenLink:
                    await OpenUrlAsync(NSUrl);
                    break;
                default:
                    break;
            }
        }

        private async Task OpenUrlAsync(string url)
        {
            try
            {
                var _mobilePlateformHandler = IOCContainerService.PlatformContainer.Resolve<IMobilePlatformHandler>();
                if (url.Contains("meldazalink://"))
                {
                    url = url.Replace("meldazalink://", "");
                }
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await _mobilePlateformHandler.OpenUrlAsync(url);
                });
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Opens the contact list with the contact name and status from the link; the navigation
        /// task is not awaited.
        /// </summary>
        private void ProcessNewContactFromLink(string contactName, oauth_shared.Services.OpenAPI.v3.ContactStatusType status)
        {
            var parameters = new NavigationParameters
            {
                { GlobalNavigationParameter.ContactNameFromLink, contactName },
                { GlobalNavigationParameter.ContactStatusFromLink, status }
            };
            this.NavigationService.NavigateAsync(nameof(ContactListViewModel), parameters);
        }

        /// <summary>
        /// New navigation handles first-run popups and the startup notification; Back navigation
        /// reacts to the return parameters set by the pages this one opened, then tells bindings to
        /// re-read IsProgressVisible.
        /// </summary>
        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            var navigationMode = parameters.GetNavigationMode();

            if (navigationMode == NavigationMode.New)
            {
                var notificationType = parameters.GetValue<MobileLocalNotificationType>("LocalNotificationType");

                var mobilePlateformHandler = IOCContainerService.PlatformContainer.Resolve<IMobilePlatformHandler>();
                var migrationdate = await mobilePlateformHandler.GetFirstLaunchDate();
                // From three days after the first launch date, the sharing tutorial shows once,
                // since its flag is cleared after showing. Before that, the migration popup check
                // runs instead.
                if (migrationdate.AddDays(3) <= DateTime.Now)
                {
                    if (TranslationServices.ShowSharingHelp == true)
                    {
                        await TutorialDirectSharingPopupPage.Show(this.PopupNavigationService);
                        TranslationServices.ShowSharingHelp = false;
                    }
                }
                else
                {
                    await this.ShowMigrationPopUpIfNeeded();
                }

                // On a restart with no startup notification, pending notifications are fetched; a
                // startup notification is deferred through ExecuteOnceMainInitialized instead of
                // being handled inline.
                if (parameters.GetValue<bool>(IsRestart) == true && notificationType == MobileLocalNotificationType.Unknow)
                {
                    try
                    {
                        ProcessPendingNotification();
                    }
                    catch (Exception e)
                    {

                    }
                }

                if (notificationType != MobileLocalNotificationType.Unknow)
                {
                    ApplicationInitializedController.ExecuteOnceMainInitialized(() =>
                    {
                        ProcessNotification(notificationType, parameters.GetValue<string>("LocalNotificationId"));
                    });

                }
            }

            else if (navigationMode == NavigationMode.Back)
            {
                AnalyticService.TrackHomeViewOpen();

                if (this.SynchronisationService.PendingSharingNotification) { NewNotifications = true; }

                if (parameters.ContainsKey(RefreshUserReturnParameter))
                {
                    await GlobalNavigationParameter.CheckAndUpdateProfileImage(parameters, this.User.Image);
                    User = await UserProfileViewModel.Create(ProfileService, AuthService, BackUpEmailService, ImageService);
                }

                // Date-based sorts, those with ReloadOnChange set, reload the file part on every
                // return; name sorts are left to OnReloadAsync.
                if (this._selectedSort.Data.ReloadOnChange == true)
                {
                    await this.ExecuteBlocking(this.ReloadFilePart);
                }

                // The calendar keeps the new agenda only if the service accepts it, then refreshes
                // the current month; a refusal shows an error toast and the old agenda stays.
                if (parameters.ContainsKey(AgendaParameter))
                {
                    var agenda = parameters.GetValue<AgendaDTO>(AgendaParameter);
                    await this.ExecuteBlocking(async () =>
                    {
                        if (await this.CalendarPageService.SetActiveAgenda(agenda.Id))
                        {
                            CalendarData.ActiveAgenda = agenda;
                            await CalendarData.RefreshCalendar(ActualDate, true, true);
                        }
                        else
                        {
                            await this.DialogServices.ShowErrorToast(AppResources.MainPageFailedSwitchingAgenda);
                        }
                    });
                }

                if (parameters.GetValue<bool>(RefreshCalendarEventsReturnParameter) == true)
                {
                    await this.ExecuteBlocking(CalendarData.RefreshCalendar, ActualDate, true, false);
                }
                // A renamed agenda only changes the cached title; raising CalendarData lets
                // bindings read the new title.
                if (parameters.ContainsKey(AgendaRenamed))
                {
                    CalendarData.ActiveAgenda.Title = parameters.GetValue<string>(AgendaRenamed);
                    RaisePropertyChanged(nameof(CalendarData));
                }

                this.RaisePropertyChanged(nameof(this.IsProgressVisible));
            }
        }

        /// <summary>
        /// Cancelling the startup sync is allowed only after the database has synchronized once; a
        /// failure to read that state counts as not allowed.
        /// </summary>
        protected override bool CanCancelSynchronization => CancelSynchronisation();

        protected override bool SynchronizationRequired => true;

        private bool CancelSynchronisation()
        {
            try
            {
                return this.SynchronisationService.IsDatabaseSynchronizedOnce;
            }
            catch(Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// A restart skips the main-page sync and reports success at once.
        /// </summary>
        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            if (parameters.GetValue<bool>(IsRestart) == true)
            {
                return Task.FromResult(true);
            }

            return this.SynchronisationService.SynchronisationMainPageViewAsync(cancellationToken);
        }
        
        /// <summary>
        /// A reload after a camera session raises the notification badge. The file part then
        /// reloads when the sort is name based, or for sync and page-scan reasons whatever the
        /// sort; other reloads under a date sort wait for back navigation.
        /// </summary>
        protected override async Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            if (this.IsStartScanPages)
            {
                NewNotifications = true;
                this.IsStartScanPages = false;
            }

            if (this._selectedSort.Data.ReloadOnChange == false || reason == ReloadReason.Sync || reason == ReloadReason.PageScan)
            {
                await this.ReloadFilePart();
            }
        }

        /// <summary>
        /// Items are refreshed first, then the categories are rebuilt (which reassigns
        /// FilterSelected), and the progress check runs last against the final filter.
        /// </summary>
        private async Task ReloadFilePart()
        {
            await this.RefreshItemsCollection();
            await this.RefreshCategories();
            await this.CheckProgressApi();
        }


        /// <summary>
        /// Categories with their own page (trash, memos, unfiled, shared, reminders, recent,
        /// agendas) are opened by navigation and unmarked in the popup, so FilterSelected stays as
        /// it was. Notes, cards, flashcards and All items instead become the filter. After that,
        /// the progress state is rechecked and pushed to each item.
        /// </summary>
        private async Task OnFilterCommand()
        {
            var title = AppResources.MainPageCategoriesTitle;
            var options = _availableCategories;

            var optionSelected = await OptionsPopupPage.Show(title, options, this.PopupNavigationService);

            if (optionSelected is OptionsPopupItem<CategoryType> selection)
            {
                if (selection.Data == CategoryType.Deleted)
                {
                    AnalyticService.TrackCategoryFilter("Trash");
                    AnalyticService.TrackOpenFolderEvent("Trash");
                    selection.Selected = false;
                    await this.NavigationService.NavigateAsync(nameof(TrashViewModel));

                }
                else if (selection.Data == CategoryType.Memos)
                {
                    AnalyticService.TrackCategoryFilter("Memos");

                    // Under All items the memo root is already in Items. Under a narrowed filter
                    // it is not, so it is fetched by id and wrapped with no tap or options action.
                    // If no root is found, the memo page opens without items.
                    FolderItemViewModel<ItemPayload> vm;
                    if (this.FilterSelected.Data == CategoryType.AllItems)
                    {
                        vm = this.Items.SingleOrDefault(f =>
                            f.HomeTypeDef == HomeItemType.MemoRootFolder);
                    }
                    else
                    {
                        var dto = await this.MainPageService.GetHomeItemById("MemoRootFolder", HomeItemType.MemoRootFolder);
                        if (dto != null) vm = this.CreateItemViewModel(dto, null, null);
                        else vm = null;
                    }

                    selection.Selected = false;
                    if (vm != null)
                        await this.NavigationService.NavigateAsync(nameof(MemoFolderDetailViewModel), new NavigationParameters { { "Items", vm } });
                    else
                        await this.NavigationService.NavigateAsync(nameof(MemoFolderDetailViewModel));

                }
                else if (selection.Data == CategoryType.Unfiled)
                {
                    AnalyticService.TrackCategoryFilter("Unfiled");
                    selection.Selected = false;
                    await this.NavigationService.NavigateAsync(nameof(UnfiledFolderViewModel));
                }
                else if (selection.Data == CategoryType.Shared)
                {
                    AnalyticService.TrackCategoryFilter("Shared with me");
                    selection.Selected = false;
                    await this.NavigationService.NavigateAsync(nameof(SharedFolderViewModel));
                }
                else if (selection.Data == CategoryType.Reminders)
                {
                    AnalyticService.TrackCategoryFilter("With reminder");
                    selection.Selected = false;
                    await this.NavigationService.NavigateAsync(nameof(WithReminderFolderViewModel));
                }
                else if (selection.Data == CategoryType.Recent)
                {
                    AnalyticService.TrackCategoryFilter("Recent");
                    AnalyticService.TrackOpenFolderEvent("Recent");
                    selection.Selected = false;
                    await this.NavigationService.NavigateAsync(nameof(RecentFolderViewModel));
                }
                else if (selection.Data == CategoryType.DairyPages)
                {
                    AnalyticService.TrackCategoryFilter("Agendas");
                    selection.Selected = false;
                    await this.NavigationService.NavigateAsync(nameof(AgendasViewModel));
                }
                else
                {
                    if (selection.Data == CategoryType.Notes)
                    {
                        AnalyticService.TrackCategoryFilter("Notes");
                    }

                    if (selection.Data == CategoryType.Cards)
                    {
                        AnalyticService.TrackCategoryFilter("Index Cards");
                    }

                    if (selection.Data == CategoryType.FlashCards)
                    {
                        AnalyticService.TrackCategoryFilter("Flashcards");
                    }

                    if (selection.Data == CategoryType.AllItems)
                    {
                        AnalyticService.TrackCategoryFilter("All");
                    }

                    this.FilterSelected = selection;
                    await CheckProgressApi();
                    this.RaisePropertyChanged(nameof(IsProgressVisible));
                    foreach (var item in Items)
                    {
                        item.IsProgressVisible = IsProgressVisible;
                    }
                }
            }
        }

        /// <summary>
        /// _sortingOptions is built once in the constructor; _selectedSort starts on the first
        /// option and changes only in OnSortCommand.
        /// </summary>
        private OptionsPopupItem<SortCondition>[] _sortingOptions;
        private OptionsPopupItem<SortCondition> _selectedSort;

        /// <summary>
        /// Each option from CreateFilterOptions carries ProcessSortCondition as its associated
        /// action, so executing it reorders Items. The choice is then kept for later refreshes and
        /// its constant goes to analytics. A null selection changes nothing.
        /// </summary>
        private async Task OnSortCommand()
        {
            var title = AppResources.CardOrNotesSortingOptions;
            var options = _sortingOptions;

            var selection = await OptionsPopupPage.Show(title, options, this.PopupNavigationService, "\uE94B");

            if (selection != null)
            {
                await selection.ExecuteAction();
                this._selectedSort = (OptionsPopupItem<SortCondition>)selection;
                AnalyticService.TrackSortOptionChange(_selectedSort.SortOptionConstant);
            }
        }

        /// <summary>
        /// Fetches every home item, narrows the list to the folder type of a product filter, and
        /// wraps each item with the default tap and options actions. It then sorts by the current
        /// condition and replaces Items in one assignment. Example: with the Notes filter, only
        /// items whose HomeTypeDef equals the Notes folder type remain. With no filter yet nothing
        /// happens, and categories such as Recent leave Items unchanged.
        /// </summary>
        private async Task RefreshItemsCollection()
        {
            if (this.FilterSelected == null)
            {
                return;
            }

            // All
            if (this.FilterSelected.Data == CategoryType.AllItems || this.IsProductFilterApplied)
            {
                var list = (await this.MainPageService.ListOfAllHomeItems());

                if (this.IsProductFilterApplied)
                {
                    list = list.Where(item => item.HomeTypeDef == CategoryHelpers.GetFolderType(this.FilterSelected.Data));
                }

                var viewModels = list.Select(x => this.CreateDefaultItemViewModel(x));
                var sortedColl = this._selectedSort.Data.Condition(viewModels);
                this.Items = new ObservableCollection<FolderItemViewModel<ItemPayload>>(sortedColl);
            }
        }

        /// <summary>
        /// Requires FilterSelected to be set, and each product filter triggers only its own service
        /// check. Notes skips the flashcard check because the filter is neither All items nor
        /// FlashCards, so the field stays false and the note check runs; Cards works the same way.
        /// With All items every check runs in turn, but IsProgressEnabled ignores the result for
        /// that filter.
        /// </summary>
        private async Task CheckProgressApi()
        {
            this._isProgressApiEnabled = false;
            if (this.FilterSelected.Data == CategoryType.AllItems || this.FilterSelected.Data == CategoryType.FlashCards)
            {
                this._isProgressApiEnabled = await this.FlashCardService.IsFlashcardsRevisionInitiated();
            }
            if (this.FilterSelected.Data == CategoryType.AllItems || (this.FilterSelected.Data == CategoryType.Notes && !this._isProgressApiEnabled))
            {
                this._isProgressApiEnabled = await this.NoteService.IsOneOrMoreNotesActive();
            }
            if (this.FilterSelected.Data == CategoryType.AllItems || (this.FilterSelected.Data == CategoryType.Cards && !this._isProgressApiEnabled))
            {
                this._isProgressApiEnabled = await this.CardService.IsOneOrMoreCardsActive();
            }
            this.RaisePropertyChanged(nameof(IsProgressEnabled));
        }

        /// <summary>
        /// Items from the main list open their folder on tap and show the default context menu for
        /// options.
        /// </summary>
        private FolderItemViewModel<ItemPayload> CreateDefaultItemViewModel(HomeItemDTO item)
        {
            return this.CreateItemViewModel(item,
                this.OnDefaultItemTappedHandler,
                this.DefaultContextActionHelper.DisplayItemOptions);
        }

        /// <summary>
        /// When an item reports its removal, the callback takes it out of the current Items;
        /// nothing happens if Items is null.
        /// </summary>
        private FolderItemViewModel<ItemPayload> CreateItemViewModel(HomeItemDTO item, Func<FolderItemViewModel, Task> onTapAction, Func<FolderItemViewModel, Task> onOptionsAction)
        {
            return new FolderItemViewModel<ItemPayload>(
                        item,
                        this.ItemPayloadDelegate,
                        onTapAction,
                        onOptionsAction,
                        removed: (itemViewModel) =>
                        {
                            this.Items?.Remove((FolderItemViewModel<ItemPayload>)itemViewModel);
                        });
        }

        private void OnCloseWelcomeMessageCommand()
        {
            this.IsWelcomeSignVisible = false;
        }

        private void OnFilesCommand()
        {
            this.IsFilesTabSelected = true;
        }

        /// <summary>
        /// The scan tutorial shows once, and errors there never stop the camera from opening.
        /// IsStartScanPages is set before the camera opens so OnReloadAsync can raise the badge
        /// afterwards. If the camera is not ready, an error toast shows instead.
        /// </summary>
        private async Task OnScanCommand()
        {
            try
            {
                if (TranslationServices != null && TranslationServices.ShowHelpScan == true)
                {
                    await TutorialScanPopupPage.Show(this.PopupNavigationService);
                    TranslationServices.ShowHelpScan = false;
                }
            }
            catch (Exception e)
            {

            }

            if (this.CameraService.IsCameraReady())
            {
                this.IsStartScanPages = true;
                await this.CameraService.OpenCameraViewOnToAsync(new List<string>());
                AnalyticService.TrackScanViewOpen();
            }
            else
            {
                await DialogServices.ShowErrorToast(AppResources.MainPageScanError);
            }
        }

        /// <summary>
        /// Wraps a calendar-only sync in a SynchHandler and runs it as a blocking operation, with
        /// the same cancel rule as the main sync. The completion callback builds the calendar the
        /// first time and afterwards only refreshes the current month, then leaves the files tab.
        /// </summary>
        private async Task OnCalendarCommand()
        {
            SynchHandler synchronisationHandle = new SynchHandler(
                async (CancellationToken token) =>
                    await this.SynchronisationService.SynchronisationViewAsync(SynchroViewType.Calendar, token),
                this.CanCancelSynchronization,
                () => this.SynchronisationService.SynchronisationProgress,
                async (SyncResult syncResult) =>
                {
                    if (_isCalendarInitialized == false)
                    {
                        await InitializeCalendar();
                    }
                    else
                    {
                        await this.CalendarData.RefreshCalendar(this.ActualDate, true, false);
                    }

                    this.IsFilesTabSelected = false;
                },
                10000);

            await this.ExecuteBlocking(
                synchronisationHandle.Execute,
                syncHandler: synchronisationHandle);

            AnalyticService.TrackCalendarViewOpen();
        }

        /// <summary>
        /// The profile page opens modally inside its own navigation page.
        /// </summary>
        private async Task OnUserProfileCommand()
        {
            await this.NavigationService.NavigateAsync("NavigationPage/" + nameof(ProfileViewModel), useModalNavigation: true);
            AnalyticService.TrackProfileViewOpen();
        }

        /// <summary>
        /// Routes a tapped root folder to its page. Memo and flashcard roots pass the item or its
        /// DTO, and note and card roots share one detail page that is told which workflow to use.
        /// Any other type only gets the analytics call.
        /// </summary>
        private async Task OnDefaultItemTappedHandler(FolderItemViewModel item)
        {
            SendOpenFolderAnalytics(item.HomeTypeDef);

            if (item.HomeTypeDef == HomeItemType.MemoRootFolder)
            {
                var parameters = new NavigationParameters
                {
                    { "Items", item }
                };

                await this.NavigationService.NavigateAsync(nameof(MemoFolderDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.SharedRootFolder)
            {
                await this.NavigationService.NavigateAsync(nameof(SharedFolderViewModel));
            }
            else if (item.HomeTypeDef == HomeItemType.UnfiledRootFolder)
            {
                await this.NavigationService.NavigateAsync(nameof(UnfiledFolderViewModel));
            }
            else if (item.HomeTypeDef == HomeItemType.WithReminderRootFolder)
            {
                await this.NavigationService.NavigateAsync(nameof(WithReminderFolderViewModel));
            }
            else if (item.HomeTypeDef == HomeItemType.NoteRootFolder || item.HomeTypeDef == HomeItemType.CardsRootFolder)
            {
                var parameters = new NavigationParameters
                {
                    { "Item", item.GetDto() },
                    { "IsNoteWorkflow", item.HomeTypeDef == HomeItemType.NoteRootFolder }
                };

                await this.NavigationService.NavigateAsync(nameof(CardOrNoteFolderDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.DairyPagesRootFolder)
            {
                await this.NavigationService.NavigateAsync(nameof(AgendasViewModel));
            }
            else if (item.HomeTypeDef == HomeItemType.FlashcardsRootFolder)
            {
                var parameters = new NavigationParameters { { "Item", item.GetDto() } };

                await this.NavigationService.NavigateAsync(nameof(FlashcardFolderDetailViewModel), parameters);
            }
        }

        /// <summary>
        /// Maps root folder types to analytics labels; types without a label send nothing.
        /// </summary>
        private void SendOpenFolderAnalytics(HomeItemType homeItemType)
        {
            string itemType = "";

            switch (homeItemType)
            {
                case HomeItemType.MemoRootFolder:
                    itemType = "Memos";
                    break;
                case HomeItemType.FlashcardsRootFolder:
                    itemType = "Flashcards";
                    break;
                case HomeItemType.NoteRootFolder:
                    itemType = "Notes";
                    break;
                case HomeItemType.SharedRootFolder:
                    itemType = "Shared with me";
                    break;
                case HomeItemType.DairyPagesRootFolder:
                    itemType = "Agendas";
                    break;
                case HomeItemType.UnfiledRootFolder:
                    itemType = "Unfiled";
                    break;
                case HomeItemType.WithReminderRootFolder:
                    itemType = "With reminder";
                    break;
                case HomeItemType.CardsRootFolder:
                    itemType = "Index Cards";
                    break;
                default:
                    itemType = null;
                    break;
            }

            if (!String.IsNullOrEmpty(itemType))
            {
                AnalyticService.TrackOpenFolderEvent(itemType);
            }
        }

        /// <summary>
        /// Reports the dashboard on which the user switched progress on; only the Cards, Notes and
        /// FlashCards filters send an event.
        /// </summary>
        private void SendAnalytics()
        {
            string itemType = null;

            switch (this.FilterSelected.Data)
            {
                case CategoryType.Cards:
                    itemType = "Index Cards";
                    break;

                case CategoryType.Notes:
                    itemType = "Notes";
                    break;
                case CategoryType.FlashCards:
                    itemType = "Flashcards";
                    break;
                default:
                    break;
            }

            if (!String.IsNullOrEmpty(itemType))
            {
                AnalyticService.TrackDashboardActive(itemType);
            }
        }

        /// <summary>
        /// Toggles the user's progress preference and pushes the combined flag to every item;
        /// analytics fire only when it is turned on.
        /// </summary>
        private void OnShowProgressCommand()
        {
            this.IsUserAllowingProgressVisibility = !this.IsUserAllowingProgressVisibility;

            if (this.IsUserAllowingProgressVisibility)
            {
                this.SendAnalytics();
            }

            foreach (var item in Items)
            {
                item.IsProgressVisible = IsProgressVisible;
            }
        }

        private async Task OnSearchTappedCommand()
        {
            await NavigationService.NavigateAsync(nameof(SearchViewModel));

            AnalyticService.TrackSearchViewOpen();
        }

        /// <summary>
        /// Opens the year picker at the current year; a picked year changes ActualDate, whose
        /// setter reloads that month's events.
        /// </summary>
        private async Task OnOpenYearPopupCommand()
        {
            var year = await YearPickerPopupPage.Show(ActualDate.Year, PopupNavigationService);

            if (year.HasValue)
            {
                // Keeps month and day while changing the year; a 29 February date moved to a
                // non-leap year becomes the last day of that month.
                ActualDate = new DateTime(year.Value, ActualDate.Month, Math.Min(ActualDate.Day, DateTime.DaysInMonth(year.Value, ActualDate.Month)));
            }
        }

        /// <summary>
        /// ActiveFilter calls the stored function on each read, so every item sees the filter
        /// active at that moment, not the one active when it was built.
        /// </summary>
        public class ItemPayload
        {
            private readonly Func<CategoryType> _getActiveFilter;

            public ItemPayload(Func<CategoryType> getActiveFilter)
            {
                this._getActiveFilter = getActiveFilter;
            }

            public CategoryType ActiveFilter => this._getActiveFilter();
        }

        /// <summary>
        /// Pairs an ordering function over item view models with ReloadOnChange, which tells
        /// OnNavigatedToAsync and OnReloadAsync when the list must be re-fetched under this sort.
        /// </summary>
        public class SortCondition
        {
            public SortCondition(Func<IEnumerable<FolderItemViewModel<ItemPayload>>, IOrderedEnumerable<FolderItemViewModel<ItemPayload>>> condition, bool reloadOnChange = false)
            {
                this.Condition = condition;
                this.ReloadOnChange = reloadOnChange;
            }

            public Func<IEnumerable<FolderItemViewModel<ItemPayload>>, IOrderedEnumerable<FolderItemViewModel<ItemPayload>>> Condition { get; }

            public bool ReloadOnChange { get; }
        }

        /// <summary>
        /// Builds the month list and loads the active agenda before setting ActualDate, whose
        /// setter starts loading the month's events. Only then does the flag let SelectedDate open
        /// the scheduler and let later calendar commands refresh instead of rebuilding.
        /// </summary>
        private async Task InitializeCalendar()
        {
            await this.CreateMonthList();

            CalendarData.ActiveAgenda = await this.CalendarPageService.GetActiveAgenda();

            ActualDate = DateTime.Now;
            _isCalendarInitialized = true;
        }

        private async Task OnSwitchAgendaCommand()
        {
            await NavigationService.NavigateAsync(
                "AvailableCalendarsViewModel",
                useModalNavigation: true);
        }

        /// <summary>
        /// MonthNames holds thirteen entries, so the loop takes the first twelve. A month is
        /// selected when its name equals the current month formatted as MMMM, both in the current
        /// culture. SelectedMonth is that item, or null if none matches. The work is synchronous
        /// and a completed task is returned.
        /// </summary>
        private Task CreateMonthList()
        {
            var months = DateTimeFormatInfo.CurrentInfo.MonthNames.ToList();

            Months = new List<MonthItem>();

            for (var mIndex = 0; mIndex < months.Count - 1; mIndex++)
            {
                Months.Add(new MonthItem()
                {
                    Name = months[mIndex],
                    IsSelected = months[mIndex] == DateTime.Now.ToString("MMMM")
                });
            }

            SelectedMonth = Months.FirstOrDefault(x => x.IsSelected);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Order fixes the default, since index 0 (newest first) is selected in the constructor.
        /// Date sorts set ReloadOnChange and name sorts do not. Each option's action reorders the
        /// current Items through ProcessSortCondition.
        /// </summary>
        private OptionsPopupItem<SortCondition>[] CreateFilterOptions() =>
            new[]
            {
                new OptionsPopupItem<SortCondition>
                {
                    Icon = "\uE905",
                    Title = AppResources.CardOrNoteFolderDetailPageOrderByUpdatedDate,
                    Data = new SortCondition((oe) => oe.OrderByDescending(x => x.LastUpdatedDate), true),
                    AssociatedActionWithData = this.ProcessSortCondition,
                    SortOptionConstant = "Newest first"
                },
                new OptionsPopupItem<SortCondition>
                {
                    Icon = "\uE905",
                    Title = AppResources.CardOrNoteFolderDetailPageOrderByUpdatedDateDescending,
                    Data = new SortCondition((oe) => oe.OrderBy(x => x.LastUpdatedDate), true),
                    AssociatedActionWithData = this.ProcessSortCondition,
                    SortOptionConstant = "Oldest first"
                },
                new OptionsPopupItem<SortCondition>
                {
                    Icon = "\uE917",
                    Title = AppResources.CardOrNoteFolderDetailPageNameAZ,
                    Data = new SortCondition((oe) => oe.OrderBy(x => x.Title), false),
                    AssociatedActionWithData = this.ProcessSortCondition,
                    SortOptionConstant = "A-Z"
                },
                new OptionsPopupItem<SortCondition>
                {
                    Icon = "\uE917",
                    Title = AppResources.CardOrNoteFolderDetailPageNameZA,
                    Data = new SortCondition((oe) => oe.OrderByDescending(x => x.Title), false),
                    AssociatedActionWithData = this.ProcessSortCondition,
                    SortOptionConstant = "Z-A"
                }
            };

        /// <summary>
        /// Reorders the existing items without fetching; assigning Items pushes the progress flag
        /// onto them again.
        /// </summary>
        private void ProcessSortCondition(SortCondition condition)
        {
            this.Items = new ObservableCollection<FolderItemViewModel<ItemPayload>>(condition.Condition(this.Items));
        }

        protected override void OnDestroy()
        {
            this.EventAggregator.GetEvent<NotificationEvent>().Unsubscribe(_notificationSubscription);
        }

        /// <summary>
        /// Clears the badge before opening the notification center.
        /// </summary>
        async Task OnOpenNotificationsCommand()
        {
            NewNotifications = false;
            await NavigationService.NavigateAsync(nameof(NotificationCenterViewModel));
            AnalyticService.TrackNotificationCenterOpenView();
        }

        /// <summary>
        /// Set only by InitializeCalendar; it gates navigation in the SelectedDate setter and
        /// decides between building and refreshing in OnCalendarCommand.
        /// </summary>
        private bool _isCalendarInitialized;

        /// <summary>
        /// Acts only while the stored popup date equals a fixed default. It shows the old-user
        /// popup when the migration flag is set, otherwise the new-user popup, and then calls
        /// SetMigrationPopUpDate.
        /// </summary>
        private async Task ShowMigrationPopUpIfNeeded()
        {
            var migrationpopup = await MobilePlatformHandler.GetMigrationPopUpDate();
            var defaultdate = DateTime.Parse("01/01/2000", System.Globalization.CultureInfo.InvariantCulture);
            if (migrationpopup == defaultdate)
            {
                if (IsMigrationPopUpVisible)
                {
                    await WelcomeOldUserPopupPage.Show(this.PopupNavigationService);
                }
                else
                {
                    await WelcomeNewUserPopupPage.Show(this.PopupNavigationService);
                }

                await MobilePlatformHandler.SetMigrationPopUpDate();
            }
        }
    }
}
