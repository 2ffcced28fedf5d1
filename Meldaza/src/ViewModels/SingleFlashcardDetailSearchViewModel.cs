/*
 * Detail page for one flash card opened from search, showing its pages and, for the current page,
 * the tag words the search found. OnInitialize wraps the HomeItemDTO from the navigation
 * parameters, builds a page model per page and selects the first one. Each change of CurrentPage
 * starts a background tag load, which serves a page from the Tags cache or fetches and caches it,
 * and only ever updates CurrentTags for the page still current. OnSynchronizeAsync syncs the
 * item's pages, the trashed ones when an IsTrashFlow key is present. Share builds a PDF of the
 * flash card and exports it.
 */
using System;
using Prism.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.ModelsDTO;
using Attributes = main_shared.ModelsDTO.Attributes;
using main_shared.HttpResults;
using Meldaza.Helpers;
using Prism.Common;
using Prism.Services.Dialogs;
using System.Threading;
using Xamarin.Forms;
using System.Collections.Generic;
using Prism.Navigation;
using System.Linq;
using Syncfusion.Pdf;
using Meldaza.Resx;
using main_shared.ModelsDTO.Search;
using System.Collections.ObjectModel;

namespace Meldaza.ViewModels
{
    public class SingleFlashcardDetailSearchViewModel : ViewModelBase
    {
        public SingleFlashcardDetailSearchViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.SingleFlashcardDetailPageTitle;
            ShareCommand = new XCommand(OnShareCommand);

            // Cached tags keyed by the page's index in Pages, not by page id.
            Tags = new Dictionary<int, List<FoundTagWordsDTO>>();
        }

        public const string FlashCardParameterName = "FlashCard";
        public const string IsSearchFlowParmeter = "IsSearchFlow";

        public ICommand ShareCommand { get; }

		private FolderItemViewModel _flashCard;


		private bool _isSearchFlow;

		private List<FoundTagWordsDTO> _currentTags;
		public List<FoundTagWordsDTO> CurrentTags
		{
			get => _currentTags;
			set => SetProperty(ref _currentTags, value);
		}

		private readonly Dictionary<int, List<FoundTagWordsDTO>> Tags;

		private ObservableCollection<FlashCardPageModel> _pages;

		private FlashCardPageModel _currentPage;


		public FlashCardPageModel CurrentPage
        {
            get => _currentPage;
            set
            {
                bool hasChanged = SetProperty(ref _currentPage, value);

                // The load runs on the thread pool and its task is discarded, so the setter
                // returns at once and any result arrives later through CurrentTags.
                if (hasChanged && IsSearchFlow)//if the current page has changed
                {
                    _ = Task.Run(async () => await ExecuteBlocking(GetTagsFromDictionary, value));
                }
            }
        }

		public ObservableCollection<FlashCardPageModel> Pages
        {
            get => _pages;
            set => SetProperty(ref _pages, value);
        }

        public FolderItemViewModel Flashcard
		{
			get => _flashCard;
			set => SetProperty(ref _flashCard, value);
		}

		public bool IsSearchFlow
		{
			get => _isSearchFlow;
			// The notification name is the parameter constant, whose text matches the property
			// name.
			set => SetProperty(ref _isSearchFlow, value, IsSearchFlowParmeter);
		}

		protected override void OnInitialize(INavigationParameters parameters)
        {
            var content = parameters.GetValue<object>(FlashCardParameterName);
            // Set before CurrentPage is assigned, so selecting the first page already starts its
            // tag load.
            IsSearchFlow = true;

            if (content is HomeItemDTO item)
            {
                Flashcard = new FolderItemViewModel(item, multiSelectionDelegate: DisabledMultiSelectionDelegate.Instance);

                // Each page model writes through to the same DTO objects held in the flash card's
                // page list.
                Pages = new ObservableCollection<FlashCardPageModel>(Flashcard.FlashCardsPages.Select(n => new FlashCardPageModel(n)).ToList());

                Title = AppResources.SingleFlashcardDetailPageTitle;
                CurrentPage = Pages.FirstOrDefault();
            }
        }

		/// <summary>
		/// Uses cached tags when present; otherwise it fetches from the search service and caches
		/// and shows them only if the page is still current, so a slow answer for an old page is
		/// neither stored nor shown.
		/// </summary>
		private async Task GetTagsFromDictionary(FlashCardPageModel page)
		{
			if (page != null)
			{
				var index = Pages.IndexOf(page);
				var tags = new List<FoundTagWordsDTO>();
				// A cache hit counts only while the page is still current; otherwise it falls
				// through to a fresh fetch.
				if (Tags.TryGetValue(index, out tags) && page == CurrentPage)
				{
					CurrentTags = tags;
				}
				else
				{
					var dTo  = await SearchService.GetFoundTagWordsOfFlashCardPage(page.Id, page.FlashCardId);
					// On a null answer tags keeps what TryGetValue left, which is null on a cache
					// miss.
					if (dTo != null)
					{
						tags = dTo.ToList();
					}
					// Checked after the await: if the user moved on meanwhile, the result is
					// neither cached nor shown.
					if (page == CurrentPage)
					{
						index = Pages.IndexOf(page);
						Tags.Add(index, tags);
						CurrentTags = tags;
					}
				}
			}
		}

        protected override bool SynchronizationRequired => true;

        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            HomeItemDTO item = parameters.GetValue<object>(FlashCardParameterName) as HomeItemDTO;

            if (item is not null)
            {
                // Only the key's presence matters, not its value.
                var isTrashImageSync = parameters.ContainsKey("IsTrashFlow") ? Attributes.SynchroPagesType.SyncTrashedPages : Attributes.SynchroPagesType.RecordedItemPages;
                return SynchronisationService.SynchronisationPagesViewAsync(isTrashImageSync, item.HomeItemId, cancellationToken);
            }

            // Without a HomeItemDTO nothing is synced and success is reported.
            return Task.FromResult(true);
        }

        private async Task OnShareCommand()
        {
            var result = await ExecuteBlocking(() => SharingPDFServices.PreparePDFContentForFlashCard(Flashcard.HomeItemId));

            // Export runs only when the blocking call succeeded and produced content; failures end
            // here without a message.
            if (result.ExecutionResult == BlockingExecutionResult.Success && result.Result != null)
            {
                await PDFService.ExportAsync(result.Result);
            }
        }
    }
}
