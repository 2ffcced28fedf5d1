/*
 * Detail page for one flash card that is either the user's own, as a HomeItemDTO, or shared with
 * them, as a SharedItemDTO. OnInitialize wraps it in the matching row view model with
 * multiselection turned off, and IsShared tells the view which kind it got. OnSynchronizeAsync
 * makes the same type test on the parameter to pick the sync call: own items by home item id, with
 * trashed pages when an IsTrashFlow key is present; shared flash cards by shared id; any other
 * shared type through the zip sync. Content of neither type is not synced and reports success.
 */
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
using Prism.Navigation;
using Syncfusion.Pdf;
using Meldaza.Resx;
using main_shared.ModelsDTO.Search;

namespace Meldaza.ViewModels
{
    public class SingleFlashcardDetailViewModel : ViewModelBase
    {
        public SingleFlashcardDetailViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.SingleFlashcardDetailPageTitle;
        }

        public const string FlashCardParameterName = "FlashCard";
		public const string IsSearchFlowParmeter = "IsSearchFlow";

		private ItemViewModelBase _flashCard;

		private bool _isSearchFlow;

		public ItemViewModelBase Flashcard
		{
			get => _flashCard;
			// IsShared is derived from Flashcard, so both are notified on each change.
			set => SetProperty(ref _flashCard, value, nameof(Flashcard), nameof(IsShared));
		}

		public bool IsSearchFlow
		{
			get => _isSearchFlow;
			set => SetProperty(ref _isSearchFlow, value, IsSearchFlowParmeter);
		}

		public bool IsShared => Flashcard is SharedItemViewModel;

        public ICommand AnnotationsCommand { get; }

		protected override void OnInitialize(INavigationParameters parameters)
        {
            var content = parameters.GetValue<object>(FlashCardParameterName);

            if (content is HomeItemDTO item)
            {
                // Multiselection is turned off, so taps on this single card never enter selection
                // mode.
                Flashcard = new FolderItemViewModel(item, multiSelectionDelegate: DisabledMultiSelectionDelegate.Instance);
            }
            else if (content is SharedItemDTO shared)
            {
                Flashcard = new SharedItemViewModel(shared, multiSelectionDelegate: DisabledMultiSelectionDelegate.Instance);
            }
        }

        protected override bool SynchronizationRequired => true;

        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            object content = parameters.GetValue<object>(FlashCardParameterName);

            if (content is HomeItemDTO)
            {
                var item = content as HomeItemDTO;
                var isTrashImageSync = parameters.ContainsKey("IsTrashFlow") ? Attributes.SynchroPagesType.SyncTrashedPages : Attributes.SynchroPagesType.RecordedItemPages;
                return SynchronisationService.SynchronisationPagesViewAsync(isTrashImageSync, item.HomeItemId, cancellationToken);
            }
            else if (content is SharedItemDTO)
            {
                var shared = content as SharedItemDTO;
				// Only shared flash cards use the page sync by id; every other shared type takes
				// the zip path with the whole shared item.
				if (shared.SharedType == Attributes.SharedItemType.Flashcard)
				{
					return SynchronisationService.SynchronisationSharedWithMePagesViewAsync(Attributes.SharedItemType.Flashcard, shared.Id, cancellationToken);
				}
				else
				{
					return SynchronisationService.SynchronisationZipSharedWithMePagesViewAsync(shared, cancellationToken);
				}
            }

            // Neither an own nor a shared item: nothing to sync, reported as success.
            return Task.FromResult(true);
        }
    }
}
