/*
 * Shows memos in a folder list and a detail view, with context menus for sharing and deleting a
 * memo and a popup for picking a reminder date and time. The folder view loads every memo through
 * MemoService and wraps each DTO in a MemoViewModel. Tapping a memo either toggles its selection
 * in delete mode or opens the detail view. The detail view receives the tapped memo and the
 * folder's own Items collection as the same instance, so a deletion removes the memo from both.
 * The generic menu base lets the share and delete options work on both MemoViewModel and
 * FolderItemViewModel items by turning each into a MemoViewModel first.
 */
using sync_shared.Services.OpenAPI.v1;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Windows.Input;
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.ViewModels
{
    public partial class MemoContextActionHelper : FileBasedContextActionHelper<MemoViewModel>
    {
        protected override HomeItemType GetItemType(MemoViewModel item)
        {
            return HomeItemType.MemoPage;
        }

        /// <summary>
        /// Memos carry no title or color of their own, so the helper gets an empty title and a null
        /// color.
        /// </summary>
        protected override string GetItemTitle(MemoViewModel item)
        {
            return string.Empty;
        }

        protected override int? GetItemColor(MemoViewModel item)
        {
            return null;
        }
    }

    public abstract partial class MemoContextActionMenu<TItem> : FileBasedContextActionMenu<TItem>
        where TItem : class
    {
        /// <summary>
        /// onDeleteHostAction lets the hosting view react after a successful delete; it may be
        /// null, which is what the subclasses' single-argument constructors pass.
        /// </summary>
        public MemoContextActionMenu(Func<TItem, Task> onDeleteHostAction, IPopupNavigation popupNavigationService)
        {
            OnDeleteHostAction = onDeleteHostAction;
            PopupNavigationService = popupNavigationService;
        }

        protected IPopupNavigation PopupNavigationService { get; }

        protected Func<TItem, Task> OnDeleteHostAction { get; }

        /// <summary>
        /// The id given by GetItemId is the one reported to ModelChangeNotifier after a delete.
        /// </summary>
        protected abstract string GetItemId(TItem item);

        /// <summary>
        /// Converts any item type into the MemoViewModel that share and delete work on.
        /// </summary>
        protected abstract Task<MemoViewModel> GetItemDto(TItem item);

        public override HomeItemType[] ItemTypes => new HomeItemType[]
        {
            HomeItemType.MemoPage,
        };

        public override string CustomTitle => AppResources.MemoDetailPageTitle;

        /// <summary>
        /// Offers three options in this order: share, reminder, and delete, with delete flagged as
        /// destructive. Each action captures the item the menu was opened for.
        /// </summary>
        public override Task<OptionsPopupItem[]> GetOptions(TItem item)
        {
            return Task.FromResult(new OptionsPopupItem[]
            {
                new OptionsPopupItem
                {
                    Icon = "\ue93e",
                    Title = AppResources.MemoContextActionMenuShareMemo,
                    AssociatedActionAsync = () => ShareAsImage(item),
                },
                new OptionsPopupItem
                {
                    Icon = "\ue936",
                    Title = AppResources.MemoContextActionMenuSetReminder,
                    AssociatedActionAsync = () => SetReminder(item),
                },
                new OptionsPopupItem
                {
                    Icon = "\ue942",
                    Title = AppResources.MemoContextActionMenuDeleteMemo,
                    IsDestructive = true,
                    AssociatedActionAsync = () => DeleteItem(item),
                },
            });
        }

        async Task ShareAsImage(TItem item)
        {
            var memo = await GetItemDto(item);
            // The shared file is the memo's stored image, looked up by its blob id and sent with a
            // JPEG MIME type.
            var imagePath = await ImageService.GetMemoPageImagePath(memo.BlobImageId);
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = AppResources.MemoContextActionMenuShareMemo,
                File = new ShareFile(imagePath, "image/jpeg"),
            });
        }

        async Task DeleteItem(TItem item)
        {
            // Nothing is deleted unless the user confirms the alert.
            if (await DialogServices.DisplayDeleteConfirmationAlertAsync(AppResources.TrashOrMemoConfirmationSingularPopupText))
            {
                // ExecuteBlocking runs GetDtoAndDelete on the item, and its Succeeded flag decides
                // between the success and error toasts.
                var result = await ExecuteBlocking(GetDtoAndDelete, item);
                if (result.Succeeded)
                {
                    // Other views are told of the deletion by id before the host's callback runs.
                    // For the detail view, that callback removes the memo from its list.
                    ModelChangeNotifier.NotifyDeleted(GetItemId(item));
                    await DialogServices.ShowSuccesToast(AppResources.TrashOrMemoDeletionSingularSuccessfully);
                    OnDeleteHostAction?.Invoke(item);
                }
                else
                    await DialogServices.ShowErrorToast(AppResources.TrashPageDeletionErrorSingular);
            }
        }

        async Task<List<MemoViewModel>> GetDtoAndDelete(TItem item)
        {
            var itemViewModel = await GetItemDto(item);
            // DeleteMemo takes a list, so the single memo's DTO is wrapped in a one-element list,
            // and the DTOs it returns are wrapped back into view models.
            var deletedMemos = await MemoService.DeleteMemo(new List<MemoPageDTO> { itemViewModel.Memo });

            return GetMemoViewModelList(deletedMemos).ToList();
        }

        /// <summary>
        /// Each DTO becomes a new unselected MemoViewModel, kept in input order. An empty input
        /// gives an empty list.
        /// </summary>
        IEnumerable<MemoViewModel> GetMemoViewModelList(IEnumerable<MemoPageDTO> memos)
        {
            var memoListViewModel = new List<MemoViewModel>();
            foreach (var item in memos)
            {
                var m = new MemoViewModel
                {
                    Memo = item,
                    IsSelected = false
                };
                memoListViewModel.Add(m);
            }

            return memoListViewModel;
        }
    }

    /// <summary>
    /// Items here are already MemoViewModels, so GetItemDto hands back the same instance and the id
    /// comes from its Memo DTO.
    /// </summary>
    public class MemoContextActionMenu : MemoContextActionMenu<MemoViewModel>
    {
        public MemoContextActionMenu(IPopupNavigation popupNavigationService)
            : this(null, popupNavigationService)
        {
        }

        public MemoContextActionMenu(Func<MemoViewModel, Task> onDeleteHostAction, IPopupNavigation popupNavigationService)
            : base(onDeleteHostAction, popupNavigationService)
        {
        }

        public override HomeItemType GetItemType(MemoViewModel item)
        {
            return HomeItemType.MemoPage;
        }

        protected override string GetItemId(MemoViewModel item)
        {
            return item.Memo.Id;
        }

        protected override Task<MemoViewModel> GetItemDto(MemoViewModel item)
        {
            return Task.FromResult(item);
        }
    }
    /// <summary>
    /// Works on home-folder entries. The id is the entry's HomeItemId, and the memo DTO is loaded
    /// through MemoService by that id before being wrapped.
    /// </summary>
    public class FolderItemMemoContextActionMenu : MemoContextActionMenu<FolderItemViewModel>
    {
        public FolderItemMemoContextActionMenu(IPopupNavigation popupNavigationService)
            : this(null, popupNavigationService)
        {
        }

        public FolderItemMemoContextActionMenu(Func<FolderItemViewModel, Task> onDeleteHostAction, IPopupNavigation popupNavigationService)
            : base(onDeleteHostAction, popupNavigationService)
        {
        }

        public override HomeItemType GetItemType(FolderItemViewModel item)
        {
            return HomeItemType.MemoPage;
        }

        protected override string GetItemId(FolderItemViewModel item)
        {
            return item.HomeItemId;
        }

        protected override Task<MemoViewModel> GetItemDto(FolderItemViewModel item)
        {
            var memoDTO = MemoService.GetByIdAsync(item.HomeItemId);

            return Task.FromResult(new MemoViewModel
            {
                Memo = memoDTO.Result,
                IsSelected = false
            });
        }
    }

    public class MemoDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// ItemId opens a single memo that is loaded by id, as DocumentNavigationHelper does.
        /// Current and Items pass a memo together with the collection it belongs to.
        /// </summary>
        public const string SingleItemIdParameter = "ItemId";
        public const string CurrentItemParameter = "Current";
        public const string ItemsParameter = "Items";

        private ObservableCollection<MemoViewModel> _items;
        private MemoViewModel _currentItem;

        public MemoDetailViewModel(INavigationService navigationService)
            : base(navigationService, null)
        {
            ThreeDotsCommand = new XCommand(OnThreeDotsCommand);
            // The single menu's delete callback is RemoveItem, so a confirmed delete also updates
            // this page's list.
            ContextActionHelper = new MemoContextActionHelper(PopupNavigationService, new[]
            {
                new MemoContextActionMenu(RemoveItem, PopupNavigationService),
            });
            Title = AppResources.MemoDetailPageTitle;
        }

        protected MemoContextActionHelper ContextActionHelper { get; }

        public ICommand ThreeDotsCommand { get; }

        public ObservableCollection<MemoViewModel> Items
        {
            get => _items;
            // The property name passed is "Items", which matches the property, so bindings to
            // Items are notified.
            set => SetProperty(ref _items, value, ItemsParameter);
        }

        public MemoViewModel CurrentItem
        {
            get => _currentItem;
            set => SetProperty(ref _currentItem, value, nameof(CurrentItem));
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            var itemId = parameters.GetValue<string>(SingleItemIdParameter);
            // An id takes precedence over the other parameters. The list then holds only the
            // loaded memo, and CurrentItem is not assigned on this path.
            if (itemId != null)
            {
                var memoDTO = await MemoService.GetByIdAsync(itemId);
                var memoVM = new MemoViewModel
                {
                    Memo = memoDTO,
                    IsSelected = false
                };
                Items = new ObservableCollection<MemoViewModel> { memoVM };
            }
            else
            {
                CurrentItem = parameters.GetValue<MemoViewModel>(CurrentItemParameter);
                Items = parameters.GetValue<ObservableCollection<MemoViewModel>>(ItemsParameter);
            }

            AnalyticService.TrackItemOpen("Memos");
        }

        protected override bool SynchronizationRequired => true;

        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            SynchroOnePageType synchroOnePageType;
            // Only the key's presence counts, not its value. It picks the Trash page sync instead
            // of the Home one.
            if (parameters.ContainsKey("IsTrashFlow"))
            {
                synchroOnePageType = SynchroOnePageType.Trash;
            }
            else
            {
                synchroOnePageType = SynchroOnePageType.Home;
            }

            // When the page is opened from the folder list, no id is passed, so itemId is null.
            var itemId = parameters.GetValue<string>(SingleItemIdParameter);

            return SynchronisationService.SynchronisationAPageViewAsync(synchroOnePageType, itemId, cancellationToken);
        }

        Task OnThreeDotsCommand()
        {
            return ContextActionHelper.DisplayItemOptions(CurrentItem);
        }

        async Task RemoveItem(MemoViewModel item)
        {
            // Items may be the collection the folder view passed in, so the memo disappears there
            // too. An emptied list sends the user back.
            Items.Remove(item);

            if (Items.Count == 0)
            {
                await NavigationService.GoBackAsync();
            }
        }
    }

    public partial class MemoFolderDetailViewModel : ViewModelBase
    {
        private ObservableCollection<MemoViewModel> _items;
        private bool _isDeleteActivated;
        private bool _isDeleteConfirmationVisible;
        private FolderItemViewModel _folder;

        /// <summary>
        /// The same "Items" key is read when this view is opened, where it holds a
        /// FolderItemViewModel. It is also used as the key for the memo list handed to the detail
        /// view, matching MemoDetailViewModel.ItemsParameter.
        /// </summary>
        public const string ItemsParameter = "Items";
        public const string ReloadParameter = "Reload";

        public MemoFolderDetailViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            MemoTappedCommand = new XCommand<MemoViewModel>(OnMemoTappedCommand);
            DeleteActivationCommand = new XCommand(OnDeleteActivationCommand);
            AcceptCommand = new XCommand(OnAcceptCommand);
            CancelCommand = new XCommand(OnCancelCommand);
            Title = AppResources.CategoryMemos;
        }

        public ICommand DeleteActivationCommand { get; }

        public ICommand MemoTappedCommand { get; }

        public ICommand AcceptCommand { get; }

        public ICommand CancelCommand { get; }

        public MultiSelectionDelegate MultiSelection { get; }

        /// <summary>
        /// SomethingSelected and HasItems are computed on read and never stored, so code that
        /// changes selection or Items raises their change notifications by hand.
        /// </summary>
        public bool SomethingSelected => Items != null && Items.Any(x => x.IsSelected);

        public bool HasItems => Items != null && Items.Any();

        public ObservableCollection<MemoViewModel> Items
        {
            get => _items;
            set => SetProperty(ref _items, value, ItemsParameter);
        }

        public bool IsDeleteActivated
        {
            get => _isDeleteActivated;
            private set => SetProperty(ref _isDeleteActivated, value);
        }

        public bool IsDeleteConfirmationVisible
        {
            get => _isDeleteConfirmationVisible;
            private set => SetProperty(ref _isDeleteConfirmationVisible, value);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            // The folder entry is kept only for its HomeItemId, which is used in child-count
            // notifications.
            _folder = parameters.GetValue<FolderItemViewModel>(ItemsParameter);

            await OnReloadAsync(new NavigationParameters(), ReloadReason.Dirty);

            // Watches both memo pages and scanned pages.
            WatchScannedPages(
                new HomeItemType[]
                {
                    HomeItemType.MemoPage,
                    HomeItemType.ScannedPage,
                });
        }

        protected override bool SynchronizationRequired => true;

        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            return SynchronisationService.SynchronisationAllMemoPagesViewAsync(cancellationToken);
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // A reload happens only when coming back from another page that set the Reload key.
            // Afterwards, the folder's child count is reported as reduced by one.
            if (parameters.GetNavigationMode() == NavigationMode.Back && parameters.ContainsKey(ReloadParameter))
            {
                var result = await ExecuteBlocking(OnReloadAsync, new NavigationParameters(), ReloadReason.Dirty);
                ModelChangeNotifier.NotifyChildCountChanged(_folder.HomeItemId, -1);
            }
        }

        async Task OnMemoTappedCommand(MemoViewModel item)
        {
            // In delete mode, a tap toggles selection instead of opening the memo.
            if (IsDeleteActivated)
            {
                item.IsSelected = !item.IsSelected;
                RaisePropertyChanged(nameof(SomethingSelected));
            }
            else
            {
                var memoParameters = new NavigationParameters
                {
                    { MemoDetailViewModel.CurrentItemParameter, item },
                    { ItemsParameter, Items },
                };

                await NavigationService.NavigateAsync(nameof(MemoDetailViewModel), memoParameters);
            }
        }

        void OnDeleteActivationCommand()
        {
            // Leaving delete mode clears every selection first. The mode flips only when there are
            // items, so an empty list never enters it.
            if (IsDeleteActivated)
            {
                Items.ForEach(x => x.IsSelected = false);
            }

            if (HasItems)
            {
                IsDeleteActivated = !IsDeleteActivated;
            }

            RaisePropertyChanged(nameof(SomethingSelected));
        }

        private void OnCancelCommand()
        {
            // Leaves delete mode and clears every selection.
            IsDeleteActivated = false;
            Items.ForEach(x => x.IsSelected = false);
        }

        protected override async Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            // The list always holds every memo from ListOfAllMemos. The parameters and reason are
            // not used.
            var memoDTO = await MemoService.ListOfAllMemos();
            Items = new ObservableCollection<MemoViewModel>(GetMemoViewModelList(memoDTO));

            RaisePropertyChanged(nameof(HasItems));
        }

        IEnumerable<MemoViewModel> GetMemoViewModelList(IEnumerable<MemoPageDTO> memos)
        {
            var memoListViewModel = new List<MemoViewModel>();
            foreach (var item in memos)
            {
                var m = new MemoViewModel
                {
                    Memo = item,
                    IsSelected = false
                };
                memoListViewModel.Add(m);
            }

            return memoListViewModel;
        }
    }

    /// <summary>
    /// Wraps one memo DTO. Memo is a plain field with no change notification, and Width and
    /// BlobImageId read through it, so it must be set before those are read.
    /// </summary>
    public class MemoViewModel : BindableBase
    {
        private bool _isSelected;

        public MemoPageDTO Memo;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public int Width => Memo.Width;

        public string BlobImageId => Memo.BlobImageId;
    }

    public class ReminderPopupViewModel : BindableBase
    {
        private ObservableCollection<object> _selectedDate;

        /// <summary>
        /// Builds the picker's three columns: index 0 is a PickerDisplayDate holding a label and
        /// the date at midnight, index 1 is the hour string, and index 2 is the minute string.
        /// </summary>
        public ReminderPopupViewModel(DateTime initialDate, PopupHelper<DateTime?> helper)
        {
            var now = initialDate;

            OkCommand = new XCommand(OnOkCommand);
            CancelCommand = new XCommand(OnCancelCommand);

            ObservableCollection<object> datePicker = new ObservableCollection<object>();
            var culture = LanguageHelper.CurrentCulture;
            var day = culture.DateTimeFormat.GetAbbreviatedDayName(now.DayOfWeek);
            // Abbreviated names longer than three characters are cut to three so the label stays
            // short.
            if (day.Length > 3)
                day = day.Substring(0, 3);

            var month = culture.DateTimeFormat.GetAbbreviatedMonthName(now.Month);
            if (month.Length > 3)
                month = month.Substring(0, 3);

            // In an English culture, a Monday the 5th of March gives something like "mon 5 mar"
            // followed by the year, all in lower case.
            var displayDate = $"{day} {now.Day} {month} {now.Year}".ToLower();

            datePicker.Add(new PickerDisplayDate(displayDate, initialDate.Date));
            // D2 pads to two digits, so hour 7 becomes "07" and minute 5 becomes "05".
            datePicker.Add(now.Hour.ToString("D2"));
            datePicker.Add(now.Minute.ToString("D2"));

            SelectedDate = datePicker;
            PopupHelper = helper;
        }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        PopupHelper<DateTime?> PopupHelper { get; }

        public ObservableCollection<object> SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }

        async Task OnOkCommand()
        {
            DateTime? dateTimeResult = null;
            // The casts depend on SelectedDate keeping the layout built in the constructor. The
            // date at midnight plus "09" hours and "05" minutes gives 09:05 on that day, with
            // seconds always zero.
            var selectedDate = ((PickerDisplayDate)SelectedDate[0]).Date;
            selectedDate = selectedDate.AddHours(int.Parse((string)SelectedDate[1]));
            selectedDate = selectedDate.AddMinutes(int.Parse((string)SelectedDate[2]));
            dateTimeResult = selectedDate;

            await PopupHelper.ClosePopupAsync(dateTimeResult);
        }

        async Task OnCancelCommand()
        {
            // Closing with null lets the caller tell a cancel apart from a chosen time.
            await PopupHelper.ClosePopupAsync(null);
        }
    }
}
