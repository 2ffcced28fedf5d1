/*
 * Shows one past digital calendar event with its title, times, colour, user photo and attached
 * home items, and lets the user attach more. OnInitializeAsync loads the event into _currentEvent
 * for the attach call and the attachment menu. Attachments grow in two ways:
 * OnAddAttachmentCommand saves the selection to the service before listing it, and
 * OnNavigatedToAsync merges items handed back on return navigation. Both skip items whose
 * HomeItemId is already listed, and every attachment view model comes from CreateViewModel, which
 * wires its tap, options and removal actions the same way.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;
using Meldaza.Models;
using Xamarin.Forms;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Resx;

namespace Meldaza.ViewModels
{
    public class CalendarPastEventViewModel : ViewModelBase
    {
        /// <summary>
        /// The calendar scheduler uses this navigation key to pass the tapped appointment's id, and
        /// OnInitializeAsync reads the event id from it.
        /// </summary>
        public const string IdEventParameter = "EventId";

        private string _eventTitle;
        private DateTimeOffset _startDate;
        private DateTimeOffset _endDate;
        private ObservableCollection<FolderItemViewModel> _attachments;
        private Color _color;
        private string _userPhoto;
        /// <summary>
        /// Null until OnInitializeAsync finds the event; the attach command and the attachment menu
        /// read it from here.
        /// </summary>
        private CalendarEventDTO _currentEvent;

        public CalendarPastEventViewModel(INavigationService navigationService) : base(navigationService)
        {
            AddAttachmentCommand = new XCommand(OnAddAttachmentCommand);

            // The lambda reads _currentEvent when the menu invokes it, not when the helper is
            // built, so it sees the event loaded later in OnInitializeAsync.
            ItemContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService, new PastEventAttachmentActionMenu( () => _currentEvent.Clone()));
        }

        public ICommand AddAttachmentCommand { get; }

        public string EventTitle
        {
            get => _eventTitle;
            set => SetProperty(ref _eventTitle, value);
        }

        public DateTimeOffset StartDate
        {
            get => _startDate;
            set => SetProperty(ref _startDate, value);
        }

        public DateTimeOffset EndDate
        {
            get => _endDate;
            set => SetProperty(ref _endDate, value);
        }

        public ObservableCollection<FolderItemViewModel> Attachments
        {
            get => _attachments;
            // AttachmentsEmpty is named too because it is derived from this collection and changes
            // whenever the collection is replaced.
            set => SetProperty(ref _attachments, value, nameof(Attachments), nameof(AttachmentsEmpty));
        }

        public Color Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }

        public string UserPhoto
        {
            get => _userPhoto;
            set => SetProperty(ref _userPhoto, value);
        }

        /// <summary>
        /// True both when no event was loaded, which leaves the collection null, and when the list
        /// has no items.
        /// </summary>
        public bool AttachmentsEmpty => Attachments == null || Attachments.Count == 0;

        private FolderItemContextActionHelper ItemContextActionHelper { get; }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            var eventElem = await CalendarEventService.GetCalendarEvent(parameters.GetValue<string>(IdEventParameter), CalendarType.Digital);
            // If no event comes back, only Title is set below, so Attachments stays null.
            if (eventElem != null)
            {
                _currentEvent = eventElem;

                EventTitle = eventElem.Title;
                StartDate = eventElem.StartDate;
                EndDate = eventElem.EndDate;

                var uItems = await CalendarEventService.ListOfHomeItemsForAnEvent(eventElem.Id, eventElem.Type);
                Attachments = uItems == null ? new ObservableCollection<FolderItemViewModel>() : new ObservableCollection<FolderItemViewModel>(uItems.Select((item) => CreateViewModel(item)));
                // Adding or removing items does not replace the property, so this handler is what
                // re-raises AttachmentsEmpty after later attaches or removals.
                Attachments.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(AttachmentsEmpty));

                // The colour is set only when the event's ColorValue matches an entry of the
                // calendar palette; otherwise Color keeps its previous value.
                var palleteElement = ColorHelper.GetCalendarEventColors().FirstOrDefault(c => c.ColorValue == eventElem.ColorValue);
                if (palleteElement != null)
                {
                    Color = ColorHelper.GetEventColor(palleteElement.ColorValue);
                }

                UserPhoto = await ImageService.GetUserPictureImagePath();
            }

            Title = AppResources.CalendarEventPageCreate;
        }

        protected override Task OnNavigatedFromAsync(INavigationParameters parameters)
        {
            // The calendar scheduler checks this same "RefreshCalendar" key on back navigation and
            // reloads its events when it is true.
            parameters.Add("RefreshCalendar", true);

            return base.OnNavigatedFromAsync(parameters);
        }

        protected override Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // Returned items are only merged into the local list here; unlike
            // OnAddAttachmentCommand, no service call is made.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("AttachmentsRet"))
                {
                    var uItems = parameters.GetValue<List<HomeItemDTO>>("AttachmentsRet");

                    foreach (var uItem in uItems)
                    {
                        // Matching on HomeItemId keeps an item that is already shown from being
                        // listed twice.
                        if (!Attachments.Any(item => item.HomeItemId == uItem.HomeItemId))
                        {
                            Attachments.Add(CreateViewModel(uItem));
                        }
                    }
                }
            }

            return base.OnNavigatedToAsync(parameters);
        }

        private async Task OnAddAttachmentCommand()
        {
            var results = await NavigationService.SelectHomeItemAsync();

            // A null or empty selection does nothing.
            if (results != null && results.Count > 0)
            {
                try
                {
                    await ExecuteBlocking(async () =>
                    {
                        var itemList = results.Select(r => r.GetDto()).ToList();

                        // All selected items go to the service in one call; the local list changes
                        // only after it reports success.
                        var (success, error) = await CalendarEventService.AttachHomeItemsToAPastEvent(_currentEvent.Id,
                            _currentEvent.Type, itemList);

                        if (success)
                        {
                            foreach (var item in results)
                            {
                                // The same HomeItemId check as on return navigation, so
                                // reattaching a listed item leaves a single entry.
                                if (!Attachments.Any(a => a.HomeItemId == item.HomeItemId))
                                {
                                    Attachments.Add(CreateViewModel(item.GetDto()));
                                }
                            }
                        }
                        else
                        {
                            await DialogServices.ShowErrorToast(AppResources.CalendarPageErrorAddingAttachment);
                        }
                    });
                }
                catch (Exception)
                {
                    // An exception shows the same toast as a reported failure.
                    await DialogServices.ShowErrorToast(AppResources.CalendarPageErrorAddingAttachment);
                }
            }
        }

        private FolderItemViewModel CreateViewModel(HomeItemDTO item)
        {
            return new FolderItemViewModel(
                item,
                OnItemTapCommand,
                ItemContextActionHelper.DisplayItemOptions,
                (itemViewModel) => Attachments.Remove(itemViewModel));
        }

        private Task OnItemTapCommand(FolderItemViewModel item)
        {
            return NavigationHelper.Instance.NavigateToItemPage(item.GetDto(), NavigationService);
        }
    }
}
