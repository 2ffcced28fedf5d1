/*
 * Shows the contents of one flashcard folder and routes taps and return flags on to deeper pages.
 * Initialization wraps the folder passed under Item as CurrentFolder, builds the context-menu
 * helper, then loads the folder's child items and wraps each one in a FolderItemViewModel. Reload
 * repeats that load from CurrentFolder. Tapping a sub-folder opens another instance of this view
 * model, while any other item opens the deck page. When navigated back to with a StartQuiz or
 * StartStudySession flag, such as the ones the progress chart page returns, it opens the folder's
 * first deck in the matching mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.Domain.Services.Interfaces;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ViewModels;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.ViewModels.Contextual;

namespace Meldaza.ViewModels
{
    public partial class FlashcardFolderDetailViewModel : ViewModelBase
    {

        /// <summary>
        /// The folder's HomeItemDTO is read under this key, and the same key is used when a
        /// sub-folder is opened.
        /// </summary>
        public const string ItemParameterName = "Item";
        public ICommand AddFolderCommand { get; }
        /// <summary>
        /// This key and OpenStudySession go to the deck page, and StartStudySession and
        /// StartStudySessionProgressView set them to opposite values.
        /// </summary>
        public const string StartStudySessionRightAwayParameter = "StartStudySessionNow";
        public const string OpenStudySession = "StudySession";

        public FlashcardFolderDetailViewModel(INavigationService navigationService, IEventAggregator eventAggregator) : base(navigationService, eventAggregator)
        {
            AddFolderCommand = new XCommand(OnNewFolderCommand);
            Watch(() => CurrentFolder);
            Watch(() => Items);
        }

        protected FolderItemContextActionHelper FolderContextActionHelper { get; private set; }

        private FolderItemViewModel _currentFolder;
        /// <summary>
        /// Current parent folder ViewModel
        /// </summary>
        public FolderItemViewModel CurrentFolder
        {
            get
            {
                return _currentFolder;
            }
            set
            {
                SetProperty(ref _currentFolder, value);
            }
        }
        private ObservableCollection<FolderItemViewModel> _items;
        /// <summary>
        /// Collection of internal items ViewModels
        /// </summary>
        public ObservableCollection<FolderItemViewModel> Items
        {
            get
            {
                return _items;
            }
            set
            {
                SetProperty(ref _items, value);
            }
        }


        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
          
            HomeItemDTO currentItem = parameters.GetValue<HomeItemDTO>(ItemParameterName);

            CurrentFolder = new FolderItemViewModel(currentItem);
            // Load and create contextual options helper for internal items
            FolderContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService,
                new FlashCardFolderShortContextActionMenu(PopupNavigationService, true),
                new FlashCardDeckExternalContextActionMenu(CurrentFolder, NavigationService, PopupNavigationService)
            );

            // The helper must already exist at this point, because CreateViewModel passes its
            // DisplayItemOptions to every item, so building Items first would dereference a null
            // helper.
            var dtoItems = await MainPageService.ListOfHomeItemsInFolder(currentItem);
            Items = new ObservableCollection<FolderItemViewModel>(dtoItems.Select(itm => CreateViewModel(itm)));
        }


        /// <summary>
        /// Paired with OnSynchronizeAsync, which synchronizes the flashcard folder view type and
        /// passes the cancellation token along.
        /// </summary>
        protected override bool SynchronizationRequired => true;

        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, System.Threading.CancellationToken cancellationToken)
        {
            return this.SynchronisationService.SynchronisationViewAsync(SynchroViewType.FlashcardFolderView, cancellationToken);
        }


        protected async override Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // Only back navigation is handled here. The two literals equal the return keys of
            // FlashCardProgressChartViewModel, and StartQuiz takes priority if both keys are
            // present.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("StartQuiz"))
                {
                    await StartQuizMode();
                }
                else if(parameters.ContainsKey("StartStudySession"))
                {
                    await StartStudySessionProgressView();
                }
            }
        }

        private async Task StartQuizMode()
            {
            // Uses the first deck among the loaded items in list order, and does nothing if the
            // folder holds no deck.
            var flashcardItem = this.Items.FirstOrDefault(i => i.HomeTypeDef == HomeItemType.FlashCardDeck);
            if (flashcardItem != null)
            {
                var param = new NavigationParameters
                    {
                        { "Deck", flashcardItem.GetDto() },
                        { "StartQuizNow", true }
                    };
                await NavigationService.NavigateAsync("FlashcardDeckViewModel", param);
            }
        }
        /// <summary>
        /// Picks a deck the same way as StartQuizMode, with OpenStudySession true and
        /// StartStudySessionNow false.
        /// </summary>
        private async Task StartStudySession()
        {
            var flashcardItem = this.Items.FirstOrDefault(i => i.HomeTypeDef == HomeItemType.FlashCardDeck);
            if (flashcardItem != null)
            {
                var param = new NavigationParameters
                    {
                        { "Deck", flashcardItem.GetDto() },
                        { OpenStudySession, true },
                        { StartStudySessionRightAwayParameter, false }
                    };
                await NavigationService.NavigateAsync("FlashcardDeckViewModel", param);
            }
        }
        /// <summary>
        /// Picks a deck the same way as StartQuizMode, with OpenStudySession false and
        /// StartStudySessionNow true.
        /// </summary>
        private async Task StartStudySessionProgressView()
        {
            var flashcardItem = this.Items.FirstOrDefault(i => i.HomeTypeDef == HomeItemType.FlashCardDeck);
            if (flashcardItem != null)
            {
                var param = new NavigationParameters
                    {
                        { "Deck", flashcardItem.GetDto() },
                        { OpenStudySession, false },
                        { StartStudySessionRightAwayParameter, true }
                    };
                await NavigationService.NavigateAsync("FlashcardDeckViewModel", param);
            }
        }

        protected async override Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            // Replaces the whole collection instead of patching it, so any item view models from
            // before are dropped, and CurrentFolder's DTO identifies the folder.
            var dtoItems = await MainPageService.ListOfHomeItemsInFolder(CurrentFolder.GetDto());
            Items = new ObservableCollection<FolderItemViewModel>(dtoItems.Select(itm => CreateViewModel(itm)));
        }

        /// <summary>
        /// Handle tapped event on items
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        async Task OnItemTappedCommand(FolderItemViewModel item)
        {
            // Sub-folders open another FlashcardFolderDetailViewModel and every other item type is
            // treated as a deck. Both routes pass the read-only workflow flag on so that nested
            // pages keep the same mode.
            if (item.HomeTypeDef == HomeItemType.FlashCardFolder)
            {
                var param = new NavigationParameters {
                    { ItemParameterName, item.GetDto() },
                    { IsReadOnlyWorkflowParameter, IsReadOnlyWorkflow }
                };
                await NavigationService.NavigateAsync("FlashcardFolderDetailViewModel", param);
            }
            else
            {
                var param = new NavigationParameters {
                    { "Deck", item.GetDto() },
                    { IsReadOnlyWorkflowParameter, IsReadOnlyWorkflow }
                };
                await NavigationService.NavigateAsync("FlashcardDeckViewModel", param);
            }
        }

        /// <summary>
        /// Map from Dto to ViewModel
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private FolderItemViewModel CreateViewModel(HomeItemDTO item)
        {
            // Each item gets the tap handler, the context-menu opener and a removal callback. The
            // callback reads Items when it runs, so after a reload it removes from the new
            // collection.
            return new FolderItemViewModel(item, OnItemTappedCommand, FolderContextActionHelper.DisplayItemOptions, itemViewModel =>
            {
                Items.Remove(itemViewModel);
            });
        }
    }
}
