using Meldaza.Helpers;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Search;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// The search page: titles and the scanned pages' words through the shared search service, an
    /// optional date range, the recent queries listed until a search is made; a result opens its
    /// item in the search flow.
    /// </summary>
    public class SearchViewModel : ViewModelBase
    {
        /// <summary>
        /// The date selection page sends the range back under these keys.
        /// </summary>
        public const string FromParameter = nameof(From);
        public const string ToParameter = nameof(To);

        private string _searchTerm;
        private bool _searchMade;
        private DateTimeOffset? _from;
        private DateTimeOffset? _to;
        private ObservableCollection<SearchRowViewModel> _items;
        private ObservableCollection<SearchRowViewModel> _recentSearchs;
        private CancellationTokenSource _searchToken;

        public SearchViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            SearchCommand = new XCommand(OnSearchCommand);
            CalendarCommand = new XCommand(OnCalendarCommand);
            DeleteDateFilterCommand = new XCommand(OnDeleteDateFilterCommand);
            SearchbarFocusedCommand = new XCommand(OnSearchbarFocusedCommand);
            SearchbarUnfocusedCommand = new XCommand(OnSearchbarUnfocusedCommand);
        }

        public ICommand SearchCommand { get; }
        public ICommand CalendarCommand { get; }
        public ICommand DeleteDateFilterCommand { get; }
        public ICommand SearchbarFocusedCommand { get; }
        public ICommand SearchbarUnfocusedCommand { get; }

        public bool FocusSearch => true;

        public double DateFontSize => 12;

        public string SearchTerm
        {
            get => _searchTerm;
            set => SetProperty(ref _searchTerm, value, nameof(SearchTerm), nameof(FiltersPartiallySet));
        }

        /// <summary>One or two characters typed: the page asks for at least three.</summary>
        public bool FiltersPartiallySet => SearchTerm?.Trim().Length is > 0 and < 3;

        public DateTimeOffset? From
        {
            get => _from;
            // Only From changes whether the dates show, so To does not raise AreDatesVisible.
            set => SetProperty(ref _from, value, nameof(From), nameof(AreDatesVisible), nameof(IsSingleDayFilter));
        }

        public DateTimeOffset? To
        {
            get => _to;
            set => SetProperty(ref _to, value, nameof(To), nameof(IsSingleDayFilter));
        }

        public bool AreDatesVisible => From != null;

        /// <summary>
        /// Only the calendar day is compared, in each value's own offset; times are ignored. A From
        /// with no To is also a single day.
        /// </summary>
        public bool IsSingleDayFilter => From != null && (To == null || From.Value.Date == To.Value.Date);

        public bool SearchMade
        {
            get => _searchMade;
            set => SetProperty(ref _searchMade, value, nameof(SearchMade), nameof(ShouldSearchResultBeVisible), nameof(ShouldEmptyListBeVisible));
        }

        public ObservableCollection<SearchRowViewModel> Items
        {
            get => _items;
            set => SetProperty(ref _items, value, nameof(Items), nameof(ShouldSearchResultBeVisible), nameof(ShouldEmptyListBeVisible));
        }

        public ObservableCollection<SearchRowViewModel> RecentSearchs
        {
            get => _recentSearchs;
            set => SetProperty(ref _recentSearchs, value);
        }

        public bool ShouldSearchResultBeVisible => SearchMade && Items?.Any() == true;

        public bool ShouldEmptyListBeVisible => SearchMade && Items?.Any() != true;

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            // Notes scanned since the last synchronisation are searched too.
            SearchService.InitSearchDocuments();
            await LoadRecentSearchs();
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // Back from the date selection page with a range: the search is made again with it.
            if (parameters.TryGetValue(FromParameter, out DateTimeOffset from))
            {
                From = from;
                // With no To, the range is the From day alone.
                To = parameters.TryGetValue(ToParameter, out DateTimeOffset to) ? to : from;
                // Only the dates are applied when no term is typed and no search was made yet.
                if (SearchMade || !string.IsNullOrWhiteSpace(SearchTerm))
                    await OnSearchCommand();
            }
        }

        /// <summary>The user's word index of the scanned pages comes down when the server has a newer one.</summary>
        protected override bool SynchronizationRequired => true;

        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            return SynchronisationService.SynchronisationSearchViewAsync(cancellationToken);
        }

        async Task LoadRecentSearchs()
        {
            var queries = await SearchService.GetRecentSearchQueries();
            // A null list of queries gives an empty list. Each row's command keeps its own query.
            RecentSearchs = new ObservableCollection<SearchRowViewModel>((queries ?? Enumerable.Empty<SearchQueryDTO>())
                .Select(query => new SearchRowViewModel(query.Keywords, null, new XCommand(() => OnRecentQueryTapped(query)))));
        }

        async Task OnRecentQueryTapped(SearchQueryDTO query)
        {
            SearchTerm = query.Keywords;
            From = query.StartDateRange;
            To = query.EndDateRange;
            await OnSearchCommand();
        }

        async Task OnSearchCommand()
        {
            // A term of one or two characters never searches. With no term, a From date alone is
            // enough, so a search by date only is allowed.
            if (FiltersPartiallySet || (string.IsNullOrWhiteSpace(SearchTerm) && From == null))
                return;

            // A search still running has its token cancelled before this one starts.
            _searchToken?.Cancel();
            _searchToken = new CancellationTokenSource();
            var query = new SearchQueryDTO { Keywords = SearchTerm?.Trim(), StartDateRange = From, EndDateRange = To };
            var result = await SearchService.SearchDocuments(query, _searchToken.Token);

            // The word index results win whenever that list is not null, even when it is empty;
            // the title results are used only when it is null.
            var found = result.listIndexSearchResult?.Select(item => new HomeItemDTO { HomeItemId = item.Id, HomeTypeDef = item.Type, Title = item.Title, CreationDate = item.CreationDate, ColorValue = item.ColorValue, Count = item.PagesCount })
                ?? result.listTitleSearchResult?.Select(item => new HomeItemDTO { HomeItemId = item.Id, HomeTypeDef = item.Type, Title = item.Title, CreationDate = item.CreationDate, ColorValue = item.ColorValue, Count = item.PagesCount })
                ?? Enumerable.Empty<HomeItemDTO>();
            Items = new ObservableCollection<SearchRowViewModel>(found.Select(item =>
                new SearchRowViewModel(item.Title, item.CreationDate.LocalDateTime.ToString("d"), new XCommand(() => OnItemTapped(item)))));
            SearchMade = true;

            // Every search that gets this far is saved, date-only searches too, and the recent
            // list is then reloaded.
            await SearchService.SaveRecentSearchQuery(query);
            await LoadRecentSearchs();
        }

        Task OnItemTapped(HomeItemDTO item)
        {
            return NavigationHelper.Instance.NavigateToItemPage(item, NavigationService,
                new NavigationParameters { { CardOrNoteDetailViewModel.IsSearchFlowParmeter, true } });
        }

        Task OnCalendarCommand()
        {
            return NavigationService.NavigateAsync(nameof(DateSelectionViewModel));
        }

        async Task OnDeleteDateFilterCommand()
        {
            From = null;
            To = null;
            // When no term is typed, the search guard then returns, so the old results stay.
            if (SearchMade)
                await OnSearchCommand();
        }

        void OnSearchbarFocusedCommand()
        {
            // While typing, the recent queries are listed again.
            SearchMade = false;
        }

        void OnSearchbarUnfocusedCommand()
        {
            // Items stays null until the first search, so the recent queries stay listed until
            // then. After any search, even an empty one, the results come back.
            SearchMade = Items != null;
        }
    }

    /// <summary>
    /// A row of the search page: a result or a recent query, tapped to open or search it again.
    /// </summary>
    public class SearchRowViewModel
    {
        public SearchRowViewModel(string title, string detail, ICommand tapCommand)
        {
            Title = title;
            Detail = detail;
            TapCommand = tapCommand;
        }

        public string Title { get; }
        public string Detail { get; }
        public ICommand TapCommand { get; }
    }
}
