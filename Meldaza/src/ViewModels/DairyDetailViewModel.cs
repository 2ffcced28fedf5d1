/*
 * Shows calendar pages one at a time and has two entry modes. A HomeItemDTO under "Current" loads
 * every page of one agenda month. A CalendarPageDTO under "DiaryPage" shows that single page.
 * Synchronization uses the same keys to choose between a month sync and a single-page sync. The
 * title tracks the start date of the page on screen. The page menu's delete reports back through
 * RemoveItem, which leaves the page once no pages remain.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Navigation;
using Meldaza.Helpers;
using sync_shared.Services.OpenAPI.v1;

namespace Meldaza.ViewModels
{
    public class DairyDetailViewModel : ViewModelBase
    {
        private ObservableCollection<CalendarPageDTO> _items;
        private CalendarPageDTO _currentItem;
        private HomeItemDTO _homeItem;
        private bool _emptyFolder;

        public DairyDetailViewModel(INavigationService navigationService) : base(navigationService)
        {
            ThreeDotsCommand = new XCommand(OnThreeDotsCommand);
            PositionChangedCommand = new XCommand(OnPositionChanged);

            // RemoveItem is handed to the menu as its delete callback, so the menu's delete also
            // updates this list.
            ContextActionHelper = new DiaryPageContextActionHelper(PopupNavigationService,
                new DiaryPageContextActionMenu(RemoveItem, PopupNavigationService));
        }

        /// <summary>
        /// Both OnInitializeAsync and OnSynchronizeAsync read these keys. DairyFolderViewModel
        /// sends CurrentItemParameter.
        /// </summary>
        public const string CurrentItemParameter = "Current";
        public const string DiaryPageParameter = "DiaryPage";

        protected DiaryPageContextActionHelper ContextActionHelper { get; }

        public ICommand ThreeDotsCommand { get; }
        public ICommand PositionChangedCommand { get; }

        public ObservableCollection<CalendarPageDTO> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public bool EmptyFolder
        {
            get => _emptyFolder;
            set => SetProperty(ref _emptyFolder, value);
        }

        public CalendarPageDTO CurrentItem
        {
            get => _currentItem;
            set => SetProperty(ref _currentItem, value);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            AnalyticService.TrackItemOpen("Dairy Pages");
            
            // When both keys are present, the month mode wins and the single page is ignored.
            if (parameters.ContainsKey(CurrentItemParameter))
            {
                _homeItem = parameters.GetValue<HomeItemDTO>(CurrentItemParameter);
                // Only AgendaId and AgendaMonth select the pages here. The year is used only by
                // the sync call.
                var pagesId = await CalendarPageService.GetCalendarPagesForMonth(_homeItem.AgendaId, _homeItem.AgendaMonth);

                Items = new ObservableCollection<CalendarPageDTO>(pagesId);
            }
            else if (parameters.ContainsKey(DiaryPageParameter))
            {
                Items = new ObservableCollection<CalendarPageDTO>();
                Items.Add(parameters.GetValue<CalendarPageDTO>(DiaryPageParameter));
            }
            
            // With no pages, EmptyFolder is set and Title is left unchanged. Otherwise the title
            // uses dd/MM/yyyy, so a page starting on day 5 of month 3 shows "05/03/" followed by
            // the four-digit year.
            if (Items.Count == 0)
            {
                EmptyFolder = true;
            }
            else
            {
                EmptyFolder = false;
                Title = Items.First().StartDateRange.ToString("dd/MM/yyyy");
            }
        } 

        protected override bool SynchronizationRequired => true;
        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            if (parameters.ContainsKey(CurrentItemParameter))
            {
                var item = parameters.GetValue<HomeItemDTO>(CurrentItemParameter);
                
                // The month sync passes AgendaYear as well as the agenda and month.
                return SynchronisationService.SynchronisationAgendaMonthPagesViewAsync(
                    item.AgendaId, item.AgendaYear, item.AgendaMonth, cancellationToken);
            }
            if (parameters.ContainsKey(DiaryPageParameter))
            {
                // Only the presence of the "IsTrashFlow" key matters. Its value is never read, and
                // it switches the sync to the trash page type.
                var isTrashFlow = parameters.ContainsKey("IsTrashFlow");
                var item = parameters.GetValue<CalendarPageDTO>(DiaryPageParameter);

                return SynchronisationService.SynchronisationAPageViewAsync(
                    isTrashFlow
                        ? SynchroOnePageType.TrashDiaryPage
                        : SynchroOnePageType.DiaryPage, item.Id, cancellationToken);
            }

            // Without either key there is nothing to sync, and the method reports true.
            return Task.FromResult(true);
        }
        
        private void OnPositionChanged()
        {
            // The carousel position binding is expected to set CurrentItem before this command
            // runs, so the title follows the page being shown.
            Title = CurrentItem.StartDateRange.ToString("dd/MM/yyyy");
        }

        private Task OnThreeDotsCommand()
        {
            return ContextActionHelper.DisplayItemOptions(CurrentItem);
        }

        /// <summary>
        /// This runs after the menu has already deleted the page on the service. Removing the last
        /// page navigates back because nothing is left to show.
        /// </summary>
        private async Task RemoveItem(CalendarPageDTO item)
        {
            Items.Remove(item);

            if (Items.Count == 0)
            {
                await NavigationService.GoBackAsync();
            }
        }
    }
}
