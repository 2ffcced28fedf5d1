/*
 * Runs the page for one flashcard deck: it loads the deck and its parent folder from the
 * navigation parameters, builds two context-action menus, and fills Items with one view model per
 * home item in the deck. Watchers on folder and child-count changes reload the whole list. A
 * multi-selection mode lets the user select items, then move them to another folder or delete
 * them. The list, the counts and the selection flags are shared state, so every in-place change to
 * Items must be followed by raising FlashcardCount and ItemsIsEmpty. Navigation keys can start a
 * quiz or a study session as soon as the page is shown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Events;
using Meldaza.Helpers;
using Prism.Navigation;
using Meldaza.Resx;
using main_shared.ModelsDTO;
using Meldaza.Models;
using Meldaza.Views;
using main_shared.ModelsDTO.Attributes;
namespace Meldaza.ViewModels
{
    public class FlashcardDeckViewModel : ViewModelBase
    {
        #region const declaration

        /// <summary>
        /// Required key whose value is the deck's HomeItemDTO; OnInitializeAsync reads its
        /// HomeItemId without any null check.
        /// </summary>
        public const string DeckParameterName = "Deck";
        /// <summary>
        /// Bool key; when true, the page opens with multi-selection already active, unless the
        /// workflow is read-only.
        /// </summary>
        public const string ActivateMultiSelectionParameterName = "Multi";
        /// <summary>
        /// Presence-only keys: OnNavigatedToAsync checks ContainsKey and never reads the values.
        /// </summary>
        public const string StartQuizRightAwayParameter = "StartQuizNow";
        public const string StartStudySessionRightAwayParameter = "StartStudySessionNow";
        /// <summary>
        /// On forward navigation this key starts the study session with startRightaway true, the
        /// same as the literal "StartStudySession" key; StartStudySessionRightAwayParameter passes
        /// false.
        /// </summary>
        public const string OpenStudySession = "StudySession";
        private FolderItemViewModel _currentFolder;

        #endregion

        public FlashcardDeckViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            OptionsCommand = new XCommand(OnOptionsCommand);
            ItemOptionsCommand = new XCommand<FolderItemViewModel>(OnItemOptionsCommand);
            QuizModeCommand = new XCommand(OnQuizModeCommand);
            StudySessionCommand = new XCommand(OnStudySessionCommand);
            SwitchRevisionStateCommand = new XCommand<FolderItemViewModel>(OnSwitchRevisionStateCommand);
            SelectAllItemsCommand = new XCommand(OnSelectAllItemsCommand);
            MoveItemsCommand = new XCommand(OnMoveItemsCommand);
            DeleteItemsCommand = new XCommand(OnDeleteItemsCommand);
            CloseActionsCommand = new XCommand(OnCloseActionsCommand);
            // The delegate is given a callback that raises SomethingSelected, because that
            // property is computed from Items and has no backing field to notify on its own.
            MultiSelection = new MultiSelectionDelegate(() => RaisePropertyChanged(nameof(SomethingSelected)), null);
            // Both handlers ignore their arguments and rebuild the entire list through
            // OnReloadAsync.
            Watch(ModelChangeType.FolderChanged,
                (_, __) => OnReloadAsync(new NavigationParameters(), ReloadReason.Watcher).DoAwait());
            Watch(ModelChangeType.ChildCountChanged,
                (_, __) => OnReloadAsync(new NavigationParameters(), ReloadReason.Watcher).DoAwait());
        }

        #region Command declaration

        public ICommand OptionsCommand { get; }
        public ICommand ItemOptionsCommand { get; }
        public ICommand QuizModeCommand { get; }
        public ICommand StudySessionCommand { get; }
        public ICommand SwitchRevisionStateCommand { get; }
        public ICommand SelectAllItemsCommand { get; }
        public ICommand MoveItemsCommand { get; }
        public ICommand DeleteItemsCommand { get; }
        public ICommand CloseActionsCommand { get; }

        #endregion

        #region public properties

        public MultiSelectionDelegate MultiSelection
        {
            set => SetProperty(ref _multiSelection, value);
            get => _multiSelection;
        }
        //Context actions helpers. THis give a context action for each item. We need   2 because we have two types of child items.
        public FolderItemContextActionHelper FolderContextActions { get; private set; }
        public FolderItemContextActionHelper FlashcardContextActions { get; private set; }

        /// <summary>
        /// Toggle for OnSelectAllItemsCommand: true means the last press selected everything, so
        /// the next press clears the selection.
        /// </summary>
        public bool UnSelectAll
        {
            get => _unSelectAll;
            set => SetProperty(ref _unSelectAll, value);
        }

        /// <summary>
        /// Scans Items on every read; it is raised only through the MultiSelection callback and
        /// OnItemTappedCommand.
        /// </summary>
        public bool SomethingSelected => Items != null && Items.Any(x => x.IsSelected);

        public FolderItemViewModel CurrentFolder
        {
            get => _currentFolder;
            set => SetProperty(ref _currentFolder, value);
        }

        private FolderItemViewModel _currentDeck;

        public FolderItemViewModel CurrentDeck
        {
            get => _currentDeck;
            set => SetProperty(ref _currentDeck, value);
        }

        private bool _unSelectAll = false;

        public ObservableCollection<FolderItemViewModel> Items
        {
            get => _items;
            set
            {
                // The counts are raised only when the collection reference changes, so Remove or
                // Clear on the existing collection must be followed by raising them by hand, as
                // OnMoveItemsCommand and OnDeletePostAction do.
                if (SetProperty(ref _items, value))
                {
                    RaisePropertiesChanged(nameof(FlashcardCount), nameof(ItemsIsEmpty));
                }
            }
        }

        public int FlashcardCount => Items != null ? Items.Count : 0;
        public bool ItemsIsEmpty => Items == null || Items.Count == 0;
        /// <summary>
        /// Only raised explicitly at the end of OnInitializeAsync.
        /// </summary>
        public bool ShouldButtonsBeVisible => !MultiSelection.IsSelectionActive && !IsReadOnlyWorkflow;

        #endregion

        #region private members and functions

        private ObservableCollection<FolderItemViewModel> _items;
        private MultiSelectionDelegate _multiSelection;

        #endregion

        #region view model overrides

        /// <summary>
        /// The order matters: both menus need CurrentDeck and CurrentFolder ids, so those are
        /// loaded first, and the items are built after MultiSelection exists because each item view
        /// model receives it.
        /// </summary>
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            UnSelectAll = false;
            var deck = parameters.GetValue<HomeItemDTO>(DeckParameterName);
            CurrentDeck = new FolderItemViewModel(deck);
            // The parent folder is looked up with the deck's own id and the Folder type.
            var folder = await MainPageService.GetHomeItemById(deck.HomeItemId, HomeItemType.Folder);
            CurrentFolder = new FolderItemViewModel(folder);
            // The folder menu receives ResetRevisionState so it can mark every card in the list as
            // not revised.
            FolderContextActions = new FolderItemContextActionHelper(PopupNavigationService,
                new FlashCardDeckInternalContextActionMenu(CurrentDeck, MultiSelection, NavigationService,
                    PopupNavigationService, ResetRevisionState));
            // The card menu receives the deck and folder ids, plus OnDeletePostAction so the
            // counts and selection refresh after a delete.
            FlashcardContextActions = new FolderItemContextActionHelper(PopupNavigationService,
                new FlashCardContextActionMenu(MultiSelection, CurrentDeck.HomeItemId, CurrentFolder.HomeItemId,
                    OnDeletePostAction, PopupNavigationService));
            var homeItems = await MainPageService.ListOfHomeItemsInFolder(deck);
            Items = new ObservableCollection<FolderItemViewModel>(
                homeItems.Select(fc => CreateItemViewModel(fc)));
            if (parameters.GetValue<bool>(ActivateMultiSelectionParameterName))
            {
                MultiSelection.IsSelectionActive = true;
            }

            // A read-only workflow clears any selection and turns the mode off, even if the Multi
            // key asked for it.
            if (IsReadOnlyWorkflow)
            {
                DismissMultiselectionMode();
            }
            RaisePropertyChanged(nameof(ShouldButtonsBeVisible));
            //We watch for the scanned in this deck page, and that also includes the flashcards library in a standalone mode. In the standalone mode though when doing a async scan quiz, the quiz will not be automatically started as each page is independant, but it will be synchronized.
            WatchScannedPages(
                new[]
                {
                    HomeItemType.FlashCardLibrary, HomeItemType.FlashCards, HomeItemType.Folder
                });
        }

        protected override bool SynchronizationRequired => true;
        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters,
            CancellationToken cancellationToken)
        {

            // Syncs the deck's pages only when the key holds a HomeItemDTO; otherwise it reports
            // success without syncing.
            if (parameters.GetValue<object>(DeckParameterName) is HomeItemDTO deck)
            {
                return SynchronisationService.SynchronisationPagesViewAsync(SynchroPagesType.FolderFlashcard,
                    deck.HomeItemId, cancellationToken);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Parameters and reason are unused; the reload always refetches the current deck and
        /// replaces Items, and the setter raises the count properties.
        /// </summary>
        protected override async Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            var homeItems = await MainPageService.ListOfHomeItemsInFolder(CurrentDeck.GetDto());
            Items = new ObservableCollection<FolderItemViewModel>(
                homeItems.Select(fc => CreateItemViewModel(fc)));
        }
        
        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // Back navigation honours only the literal "StartQuiz" and "StartStudySession" keys.
            // Forward navigation checks four keys in a fixed order, and only the first match acts,
            // so a forward call carrying both StartQuizNow and StudySession only starts the quiz.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("StartQuiz"))
                {
                    await OnQuizModeCommand();
                }
                else if (parameters.ContainsKey("StartStudySession"))
                {
                   await StartStudySession(true);
                }
                
            }
            else
            {
                if (parameters.ContainsKey(StartQuizRightAwayParameter))
                {
                    await OnQuizModeCommand();
                }else if (parameters.ContainsKey("StartStudySession"))
                {
                    await StartStudySession(true);
                }else if (parameters.ContainsKey(OpenStudySession))
                {
                    await StartStudySession(true);
                }else if (parameters.ContainsKey(StartStudySessionRightAwayParameter))
                {
                    await StartStudySession(false);
                }
                
            }
        }

        #endregion
        /// <summary>
        /// The removal callback removes the item from Items in place, which does not raise
        /// FlashcardCount or ItemsIsEmpty.
        /// </summary>
        private FolderItemViewModel CreateItemViewModel(HomeItemDTO item)
        {
            return new FolderItemViewModel(item, OnItemTappedCommand, null,
                itemViewModel =>
                {
                    Items.Remove(itemViewModel);
                }, MultiSelection);
        }

        #region Actions on items in deck

        private void ResetRevisionState()
        {
            foreach (var item in Items)
            {
                // Changes only the local view models; no service call is made here.
                item.RevisionStatus = (int)RevisionStateType.NotRevised;
            }
        }
        private Task OnOptionsCommand()
        {
            // Leaves selection mode before showing the folder menu, so the two modes never
            // overlap.
            if (MultiSelection.IsSelectionActive)
            {
                MultiSelection.IsSelectionActive = false;
            }
            //Will open the context menu of the folder indepdendent on what is in it.
            return FolderContextActions.DisplayItemOptions(CurrentFolder);
        }

        private Task OnItemOptionsCommand(FolderItemViewModel item)
        {   
            //Decides which one of the two context menus is used for this flashcard based on the item type.
            return FlashcardContextActions.DisplayItemOptions(item);
        }

        private async Task OnQuizModeCommand()
        {
            var helper = new StudyQuizHelper(NavigationService, PopupNavigationService);
            await helper.StartQuizMode(CurrentDeck.GetDto());
        }

        private Task OnStudySessionCommand()
        {
            return StartStudySession(false);
        }

        /// <summary>
        /// True is passed when a navigation key requested the session, and false when the session
        /// comes from the button.
        /// </summary>
        private async Task StartStudySession(bool startRightaway)
        {
            var helper = new StudyQuizHelper(NavigationService, PopupNavigationService);
            await helper.StartStudySession(CurrentFolder.GetDto(), CurrentDeck.GetDto(), startRightaway);
        }

        private async Task OnSwitchRevisionStateCommand(FolderItemViewModel item)
        {
            // Runs the flip through ExecuteBlocking; a successful result's value is not used here.
            var r = await UpdateRevisionStatus(item, ExecuteSynchronically);
            if (r.Cancelled)
            {
                //The only way a command can be cancelled is that the user is logged out.
                NavigateOnLoggedOut();
            }
        }
        #endregion
        
        /// <summary>
        /// Turns the flash card's revised state over (revised to not revised and back), through
        /// the given way of running the service call. A call that did not go through comes back
        /// cancelled.
        /// </summary>
        private async Task<DialogResult<bool>> UpdateRevisionStatus(FolderItemViewModel item, Func<Func<Task<bool>>, Task<AsyncResult<bool>>> execute)
        {
            // The service call is wrapped in a lambda so it runs only when the executor invokes
            // it; on success, the service's bool becomes the dialog result.
            var result = await execute(() => item.SwitchRevisionState(FlashCardRevisionService));
            if (!result.Succeeded)
            {
                return new DialogResult<bool>(false);
            }
            return new DialogResult<bool>(true, result.Result);
        }

        /// <summary>
        /// Adapts ExecuteBlocking to the delegate shape that UpdateRevisionStatus expects.
        /// </summary>
        private Task<AsyncResult<bool>> ExecuteSynchronically(Func<Task<bool>> call) => ExecuteBlocking(call);

        /// <summary>
        /// Logout is started without being awaited.
        /// </summary>
        private void NavigateOnLoggedOut() => ((App)Xamarin.Forms.Application.Current).LogoutAndGotoLoginPage().Forget();

        #region Actions for multi selection mode
        
        private void OnCloseActionsCommand()
        {
            DismissMultiselectionMode();
        }

        private void DismissMultiselectionMode()
        {
            // Clears each item's flag before turning the mode off; UnSelectAll is left as it was.
            foreach (var item in Items)
            {
                item.IsSelected = false;
            }

            MultiSelection.IsSelectionActive = false;
        }

        //Will either select all items, or unselect all of them if they were all selected before
        private void OnSelectAllItemsCommand()
        {
            // With three items and the flag false, a press selects all three and sets the flag;
            // the next press deselects all three and clears it.
            if (UnSelectAll)
            {
                foreach (var item in Items)
                {
                    item.IsSelected = false;
                }
                UnSelectAll = false;
            }
            else if (!UnSelectAll)
            {
                foreach (var item in Items)
                {
                    item.IsSelected = true;
                }
                UnSelectAll = true;
            }
        }

        private Task<IEnumerable<HomeItemDTO>> TaskMoveFlashCards(IEnumerable<HomeItemDTO> listItem,
            string flashCardFolderId)
        {
            // Runs the move on the thread pool; the (list, id) signature fits the two-argument
            // ExecuteBlocking call in OnMoveItemsCommand.
            return Task.Run(async () => await FlashCardService.MoveFlashCards(listItem, flashCardFolderId));
        }


        private async Task OnMoveItemsCommand()
        {
            // The selection is captured before the popup opens, and it is the set that gets moved
            // and removed.
            var selection = Items.Where(n => n.IsSelected).ToList();

            // The current folder and deck ids are passed to the popup, which also receives
            // CheckNewDeckCreation.
            var destinationFolder = await MoveItemPopupPage.Show(HomeItemType.Folder,AppResources.MoveFlashCardPageTitle,
                new[] { CurrentFolder.HomeItemId, CurrentDeck.HomeItemId },
                PopupNavigationService,CheckNewDeckCreation, false);

            if (destinationFolder != null)
            {
                var movedFlashcards = selection.Select(n => n.GetDto()).ToList();

                var r = await ExecuteBlocking(TaskMoveFlashCards, movedFlashcards, destinationFolder.HomeItemId);

                // If the move fails, the list is left untouched, but selection mode is still
                // dismissed below.
                if (r.Succeeded)
                {
                    var updatedFlashcards = r.Result;
                    var updatedCount = 0;
                    var someNotMoved = false;
                    //Two cases, either no flashcard was updated (all changed their names such that they are already in the destination folder) or only some (some flashcards changed names).
                    if (updatedFlashcards == null || updatedFlashcards.Count() == 0)
                    {
                        //Nothing was updated
                        if (selection.Count == this.Items.Count)
                        {
                            // When the whole list was selected it is cleared in place; the counts
                            // are raised further down.
                            this.Items.Clear();
                            updatedCount = movedFlashcards.Count();
                        }
                        else
                        {

                            // Otherwise a copy without the selected items replaces Items, and the
                            // setter raises the counts.
                            updatedCount = movedFlashcards.Count();
                            var newItems = this.Items.ToList();
                            foreach (var item in selection)
                            {
                                newItems.Remove(item);
                            }

                            this.Items = new ObservableCollection<FolderItemViewModel>(newItems);
                            
                        }
                    }
                    else
                    {
                        // Selected items whose id comes back in the returned list stay, and the
                        // rest are removed. For example, with 5 selected and 2 returned, 3 are
                        // removed, updatedCount is 3 and a toast follows.
                        updatedCount = movedFlashcards.Count() - updatedFlashcards.Count();
                        foreach (var item in selection)
                        {
                            var updated = updatedFlashcards.Any(n => n.HomeItemId == item.HomeItemId);
                            if (!updated)
                            {
                                Items.Remove(item);
                            }
                        }
                        someNotMoved = true;
                    }
                    // Notifications are sent only if something moved: the current folder's count
                    // goes down, the destination's goes up, and a move from the deck is announced.
                    if (updatedCount > 0)
                    {
                        this.RaisePropertiesChanged(nameof(FlashcardCount), nameof(ItemsIsEmpty));
                        ModelChangeNotifier.NotifyChildCountChanged(CurrentFolder.HomeItemId, -updatedCount); 
                        ModelChangeNotifier.NotifyChildCountChanged(destinationFolder.HomeItemId, updatedCount); 
                        if (destinationFolder != null)
                        {
                            this.ModelChangeNotifier.NotifyMove
                                (CurrentDeck.HomeItemId, destinationFolder.HomeItemId, updatedCount);
                        }
                    }

                    if (someNotMoved)
                    {
                        // If every selected card came back, the all-error message is shown;
                        // otherwise the message is formatted with the returned count and the rest,
                        // for example 2 and 3 out of 5.
                        await DialogServices.ShowErrorToast(updatedFlashcards.Count() == selection.Count
                            ? AppResources.FlashCardFolderDetailPageMoveAllError
                            : string.Format(AppResources.FlashCardDetailPageMoveSomeError,
                                updatedFlashcards.Count(), selection.Count - updatedFlashcards.Count()));
                    }
                }

                // Selection mode ends whether or not the move succeeded.
                DismissMultiselectionMode();
            }
            else
            {
                DismissMultiselectionMode();
            }
        }

        private async Task<bool> CheckNewDeckCreation(HomeItemDTO folder, IEnumerable<HomeItemDTO> items)
        {
            // Returns true without a popup when the chosen folder already holds a FlashCards item;
            // otherwise the user's answer in NewDeckPopupPage, using the folder's color, decides.
            if (items != null && items.Any(item => item.HomeTypeDef == HomeItemType.FlashCards))
            {
                return true;
            }

            return await NewDeckPopupPage.Show(folder.ColorValue, PopupNavigationService);
        }

        private Task OnDeleteItemsCommand()
        {
            // Deletes every selected item through a new menu instance, with the same post-action
            // the per-card menu uses.
            var menu = new FlashCardContextActionMenu(PopupNavigationService);
            return menu.DeleteFlashCards(AppResources.FlashcardDetailPageConfirmDeleteFlashCards,
                AppResources.DeletionFlashCardsSuccesfully,Items.Where(item => item.IsSelected).ToArray(), CurrentDeck.HomeItemId,
                CurrentFolder.HomeItemId, OnDeletePostAction);
        }

        /// <summary>
        /// Refreshes the counts after in-place removals, leaves selection mode and announces a
        /// flash card category change.
        /// </summary>
        private void OnDeletePostAction()
        {
            RaisePropertiesChanged(nameof(FlashcardCount), nameof(ItemsIsEmpty));
            DismissMultiselectionMode();
            ModelChangeNotifier.NotifyMainCategoryChanged(CategoryType.FlashCards);
        }

        #endregion


        private async Task OnItemTappedCommand(FolderItemViewModel item)
        {
            // A tap does something only in selection mode: it flips the item's selection, marks it
            // as not chosen from the context menu and raises SomethingSelected; the awaited
            // completed task does nothing.
            if (MultiSelection.IsSelectionActive)
            {
                item.IsSelected = !item.IsSelected;
                item.SelectedFromContextMenu = false;
                RaisePropertiesChanged(nameof(SomethingSelected));
                await Task.CompletedTask;
            }
        }
    }
}
