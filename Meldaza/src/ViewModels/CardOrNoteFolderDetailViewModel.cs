/*
 * Runs the page that lists the contents of one card or note folder. It loads the folder's children
 * from MainPageService, keeps them grouped by HomeTypeDef with the chosen sort applied inside each
 * group, and lets the user open, sort, select, move or delete them. Initialization reads the
 * folder DTO from navigation parameters, builds the context-action helpers and only then loads
 * rows, because every row view model reads ContextActionHelper when it is built. All commands
 * mutate or replace Items, and SomethingSelected and IsProgressButtonEnabled are derived from it.
 * Moves and deletions run through ExecuteBlocking, update rows locally and broadcast counts
 * through ModelChangeNotifier.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.ModelsDTO;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Models;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Media;
using mixpanel_shared;
using Meldaza.Resx;
using System.Collections.ObjectModel;
using System.Linq;
using main_shared.ModelsDTO.Revision;
using Xamarin.Essentials;

namespace Meldaza.ViewModels
{
    public class CardOrNoteFolderDetailViewModel : CardOrNoteViewModelBase
    {
        /// <summary>
        /// Navigation parameter keys. OnFolderItemTappedHandler writes the same keys when it opens
        /// a subfolder in a new instance of this page, so each nested page reads what its parent
        /// wrote.
        /// </summary>
        public const string ItemParameter = "Item";
        public const string IsProgressVisibleItemParameter = "Progress";
        /// <summary>
        /// Only the presence of this key is checked; its value is never read, and its presence
        /// opens the page with selection mode already active.
        /// </summary>
        public const string IsMoveingParameter = "Move";

        /// <summary>
        /// Fixed list of sort options shown in the filter popup. SelectedSort is either one of
        /// these or the initial no-sort item from SetNoSorting, which is not in this array.
        /// </summary>
        private readonly OptionsPopupItem<SortCondition>[] _sortConditions;
        private OptionsPopupItem<SortCondition> _sortCondition;
        private FolderItemViewModel _currentFolder;
        private FolderItemViewModel _selectedNote;
        private ObservableCollection<FolderItemViewModel> _items;
        private bool _isProgressVisible;      

        /// <summary>
        /// The initial sort must be set here, before any load, because LoadItems,
        /// ShouldReloadOnItemChange and OnNavigatedToAsync read SelectedSort.Data without a null
        /// check.
        /// </summary>
        public CardOrNoteFolderDetailViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            OptionsCommand = new XCommand(OnCurrentFolderOptionsCommand);
            FilterCommand = new XCommand(OnFilterCommand);
            DeleteItemsCommand = new XCommand(OnDeleteItemsCommand);
            MoveItemsCommand = new XCommand(OnMoveItemsCommand);
            CloseActionsCommand = new XCommand(OnCloseActionsCommand);
            SelectItemCommand = new XCommand<FolderItemViewModel>(OnSelectItemCommand);
            NewNoteFolderCommand = new XCommand(OnNewNoteFolderCommand);
            ShowProgressCommand = new XCommand(OnShowProgressCommand);

            // Create sorting options
            _sortConditions = CreateSortOptions();
            // Gives SelectedSort an identity condition, so the first LoadItems keeps only the
            // HomeTypeDef ordering.
            SetNoSorting();

            // Manage multi-selection
            MultiSelection = new MultiSelectionDelegate(MultiSelectionDelegate);

            // Watch current folder changes
            Watch(() => CurrentFolder);
            Watch(() => Items);
            // This handler does not remove rows. Rows leave Items through the removal callback
            // passed in CreateItemViewModel or through the move and delete commands; this handler
            // only re-raises the progress button state.
            Watch(ModelChangeType.Deleted, OnElementDeletedWatcher);
        }

        /// <summary>
        /// Selection callback shared with the rows and context menus. Every call re-raises
        /// SomethingSelected. If any row carries SelectedFromContextMenu, the move flow starts, and
        /// that flow acts on the rows whose IsSelected is set.
        /// </summary>
        async void MultiSelectionDelegate()
        {
            RaisePropertyChanged(nameof(SomethingSelected));

            if (Items?.Where(n => n.SelectedFromContextMenu).ToList()?.Count > 0)
            {
                await OnMoveOneItemCommand();
            }
        }
        
        void OnElementDeletedWatcher(string id, ModelChangedDescriptor descriptor)
        {
            if (id != null && Items != null)
            {
                RaisePropertyChanged(nameof(IsProgressButtonEnabled));
            }
        }
        
        public ICommand FilterCommand { get; }

        public ICommand OptionsCommand { get; }

        public ICommand ItemTappedCommand { get; }

        public ICommand DeleteItemsCommand { get; }

        public ICommand MoveItemsCommand { get; }

        public ICommand CloseActionsCommand { get; }

        public ICommand SelectItemCommand { get; }

        public ICommand NewNoteFolderCommand { get; }

        public ICommand ShowProgressCommand { get; }

        public MultiSelectionDelegate MultiSelection { get; }

        /// <summary>
        /// Serves the row menus and is built during initialization. Every row captures its
        /// DisplayItemOptions, so it must exist before the first LoadItems.
        /// </summary>
        protected FolderItemContextActionHelper ContextActionHelper { get; private set; }

        protected FolderItemContextActionHelper CurrentFolderContextActionHelper { get; private set; }

        /// <summary>
        /// Sorts that key on values which can change (update date, title, revision status) set
        /// ReloadOnChange, so item changes trigger a reload. The creation-date sorts and the
        /// initial no-sort option leave it false.
        /// </summary>
        protected override bool ShouldReloadOnItemChange => SelectedSort.Data.ReloadOnChange;

        /// <summary>
        /// True only when a folder is loaded and at least one direct child is a note or a card; a
        /// folder holding only subfolders keeps the button disabled.
        /// </summary>
        public bool IsProgressButtonEnabled => CurrentFolder != null && Items != null && HasAnyNoteOrCardItem(Items);
        
        /// <summary>
        /// Linear scan that stops at the first NoteItem or CardItem. Both an empty collection and
        /// null give false.
        /// </summary>
        private bool HasAnyNoteOrCardItem(ObservableCollection<FolderItemViewModel> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item.HomeTypeDef == HomeItemType.NoteItem || item.HomeTypeDef == HomeItemType.CardItem)
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        public ObservableCollection<FolderItemViewModel> Items
        {
            get => _items;
            // Replacing the collection also notifies IsProgressButtonEnabled. In-place Add and
            // Remove calls on the collection skip this setter, which is why the move commands
            // raise that property themselves.
            set => SetProperty(ref _items, value, nameof(Items), nameof(IsProgressButtonEnabled));
        }

        public OptionsPopupItem<SortCondition> SelectedSort
        {
            get => _sortCondition;
            set => SetProperty(ref _sortCondition, value);
        }

        /// <summary>
        /// Recomputed on every read, with no backing field. Code that toggles IsSelected must raise
        /// its change itself, as the selection handlers do.
        /// </summary>
        public bool SomethingSelected
        {
            get
            {
                if (Items == null)
                {
                    return false;
                }

                return Items.Any(x => x.IsSelected);
            }
        }

        public FolderItemViewModel CurrentFolder
        {
            get => _currentFolder;
            set => SetProperty(ref _currentFolder, value);
        }

        public FolderItemViewModel SelectedNote
        {
            get => _selectedNote;
            set => SetProperty(ref _selectedNote, value);
        }

        public bool IsProgressVisible
        {
            get => _isProgressVisible;
            set => SetProperty(ref _isProgressVisible, value);
        }

        /// <summary>
        /// Does nothing unless the folder item is in the parameters. CurrentFolder must exist
        /// before the helpers, because the row menu captures it, and before LoadItems, which lists
        /// the children of its DTO.
        /// </summary>
        protected override async Task OnInitializeCardOrNoteAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(ItemParameter))
            {
                IsProgressVisible = parameters.GetValue<bool>(IsProgressVisibleItemParameter);
                var homeItemDTO = parameters.GetValue<HomeItemDTO>(ItemParameter);
                CurrentFolder = new FolderItemViewModel(homeItemDTO);

                // Row helper built from two menus. The first menu is bound to CurrentFolder and to
                // the shared selection callback; the second is built with a true flag whose
                // meaning lies in its own constructor.
                ContextActionHelper = new FolderItemContextActionHelper(
                    PopupNavigationService,
                    new NoteAndCardContextActionMenu(CurrentFolder,MultiSelection, NavigationService,PopupNavigationService),
                    new NoteAndCardFolderContextActionMenu(PopupNavigationService, NavigationService, true));

                // Separate helper used by OnCurrentFolderOptionsCommand for the options of the
                // folder being shown, built with a single menu.
                CurrentFolderContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService,
                    new NoteAndCardFolderInsideContextActionMenu(MultiSelection, PopupNavigationService, NavigationService));

                await LoadItems();

                // Stores the number of direct children, subfolders included, after the first load.
                // Later reloads through OnReloadAsync or OnNavigatedToAsync do not update it.
                CurrentFolder.Count = Items.Count;

                if (parameters.ContainsKey(IsMoveingParameter))
                {
                    MultiSelection.IsSelectionActive = true;
                }
                if (IsNoteWorkflow)
                {
                    // Watch changes for note folder (NoteItem and NoteFolderItem only)
                    WatchScannedPages(HomeItemType.NoteItem, HomeItemType.NoteFolderItem);
                }
                else
                {
                    // Watch changes for card folder (CardItem and CardFolderItem only)
                    WatchScannedPages(HomeItemType.CardItem, HomeItemType.CardFolderItem);
                }
            }
        }

        protected override bool SynchronizationRequired => true;

        /// <summary>
        /// Chooses between the notes-list and card-list sync views. A workflow value present in the
        /// parameters takes precedence over the IsNoteWorkflow property.
        /// </summary>
        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            // At the first sync the workflow is in the parameters: OnInitializeAsync sets it after.
            return SynchronisationService.SynchronisationViewAsync((parameters.TryGetValue(IsNoteWorkflowParameter, out bool isNote) ? isNote : IsNoteWorkflow) ? SynchroViewType.NotesList : SynchroViewType.CardList, cancellationToken);
        }

        /// <summary>
        /// Every reload reason leads to a full refetch, which replaces Items and so reapplies the
        /// current sort.
        /// </summary>
        protected override async Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            await LoadItems();
        }

        /// <summary>
        /// Fetches the folder's children, wraps each one in a row view model, orders the rows by
        /// HomeTypeDef descending and then applies the selected sort as a secondary key. Because
        /// the type order is primary, a sort only reorders items of the same HomeTypeDef. For
        /// example, folders B and A with note C under name A-Z give A, B as one group, kept apart
        /// from C.
        /// </summary>
        private async Task LoadItems()
        {
            // Select is lazy, so rows are created only when the ordering and the
            // ObservableCollection constructor enumerate the sequence.
            var items = (await MainPageService.ListOfHomeItemsInFolder(CurrentFolder.GetDto())).Select(n => CreateItemViewModel(n));

            // Order by application of sortCondition then by homeType (Folder on top)
            var sortCondition = SelectedSort.Data;
            Items = new ObservableCollection<FolderItemViewModel>(sortCondition.Condition(items.OrderByDescending(x => x.HomeTypeDef)));
        }

        /// <summary>
        /// The options button also exits selection mode. While selecting, a tap only switches
        /// selection off and shows no menu.
        /// </summary>
        private Task OnCurrentFolderOptionsCommand()
        {
            if (MultiSelection.IsSelectionActive)
            {
                MultiSelection.IsSelectionActive = false;
                return Task.CompletedTask;
            }

            return CurrentFolderContextActionHelper.DisplayItemOptions(CurrentFolder);
        }

        /// <summary>
        /// Like the options button, this command first ends selection mode if it is active and
        /// opens nothing. A null option means the popup was dismissed.
        /// </summary>
        private async Task OnFilterCommand()
        {
            if (MultiSelection.IsSelectionActive)
            {
                MultiSelection.IsSelectionActive = false;
                return;
            }

            var option = await OptionsPopupPage.Show(AppResources.CardOrNotesSortingOptions, _sortConditions, PopupNavigationService, "\uE94B");

            if (option == null)
            {
                return;
            }

            // A destructive option is not kept as the current sort; its Selected flag is cleared,
            // but its action still runs below. Other options are cast back to the sort item type
            // and stored.
            if (!option.IsDestructive)
            {
                SelectedSort = (OptionsPopupItem<SortCondition>)option;
            }
            else
            {
                option.Selected = false;
            }

            // Each sort option was built with ProcessSortCondition as its associated action, so
            // choosing one re-sorts the rows already in memory without refetching.
            await option.ExecuteAction();
        }

        /// <summary>
        /// Eight options in pairs of opposite direction. Each condition is a ThenBy or
        /// ThenByDescending step, so it can only refine the HomeTypeDef grouping. The two
        /// creation-date options keep the default reloadOnChange of false; all the others pass
        /// true.
        /// </summary>
        private OptionsPopupItem<SortCondition>[] CreateSortOptions() => new[]
        {
            new OptionsPopupItem<SortCondition>
            {
                Icon = "\uE905",
                Title = AppResources.CardOrNoteFolderDetailPageOrderByNewestDate,
                Data = new SortCondition(oe => oe.ThenByDescending(x => x.CreationDate) ),
                AssociatedActionWithData = ProcessSortCondition
            },

            new OptionsPopupItem<SortCondition>
            {
                Icon = "\uE905",
                Title = AppResources.CardOrNoteFolderDetailPageScanDateOldest,
                Data = new SortCondition(oe => oe.ThenBy(x => x.CreationDate) ),
                AssociatedActionWithData = ProcessSortCondition
            },

            new OptionsPopupItem<SortCondition>
            {
                Icon = "\uE905",
                Title = AppResources.CardOrNoteFolderDetailPageOrderByUpdatedDate,
                Data = new SortCondition(oe => oe.ThenByDescending(x => x.LastUpdatedDate)  , true),
                AssociatedActionWithData = ProcessSortCondition
            },

            new OptionsPopupItem<SortCondition>
            {
                Icon = "\uE905",
                Title = AppResources.CardOrNoteFolderDetailPageOrderByUpdatedDateDescending,
                Data = new SortCondition(oe => oe.ThenBy(x => x.LastUpdatedDate) ,true),
                AssociatedActionWithData = ProcessSortCondition
            },

            new OptionsPopupItem<SortCondition>
            {
                Icon = "\uE917",
                Title = AppResources.CardOrNoteFolderDetailPageNameAZ,
                Data = new SortCondition(oe => oe.ThenBy(x => x.Title) ,true),
                AssociatedActionWithData = ProcessSortCondition
            },

            new OptionsPopupItem<SortCondition>
            {
                Icon = "\uE917",
                Title = AppResources.CardOrNoteFolderDetailPageNameZA,
                Data = new SortCondition(oe => oe.ThenByDescending(x => x.Title),true),
                AssociatedActionWithData = ProcessSortCondition
            },

            new OptionsPopupItem<SortCondition>
            {
                Icon = "\uE93B",
                Title = AppResources.CardOrNoteFolderDetailPageScoreGreenFirst,
                Data = new SortCondition(oe => oe.ThenByDescending(x => x.RevisionStatus),true),
                AssociatedActionWithData = ProcessSortCondition
            },

            new OptionsPopupItem<SortCondition>
            {
                Icon = "\uE93B",
                Title = AppResources.CardOrNoteFolderDetailPageNoScore,
                Data = new SortCondition(oe => oe.ThenBy(x => x.RevisionStatus),true),
                AssociatedActionWithData = ProcessSortCondition
            },

        };

        /// <summary>
        /// Re-sorts the loaded rows with the same HomeTypeDef primary key as LoadItems and replaces
        /// Items so bindings refresh. Items must be non-null, because OrderByDescending throws on a
        /// null source.
        /// </summary>
        private void ProcessSortCondition(SortCondition condition)
        {
            Items = new ObservableCollection<FolderItemViewModel>(condition.Condition(Items.OrderByDescending(x => x.HomeTypeDef)));
        }

        /// <summary>
        /// Initial sort whose condition returns its input unchanged. It has no associated action
        /// and does not appear among the popup options.
        /// </summary>
        private void SetNoSorting()
        {
            SelectedSort = new OptionsPopupItem<SortCondition>
            {
                Title = AppResources.CardOrNoteFolderDetailPageSorting,
                Icon = "\uE94B",
                Data = new SortCondition(o => o)
            };
        }

        private void OnCloseActionsCommand()
        {
            DismissMultiselectionMode();
        }

        /// <summary>
        /// Clears both the checkbox flag and the context-menu flag on every row before leaving
        /// selection mode, so neither the toolbar actions nor the move trigger in
        /// MultiSelectionDelegate see stale rows.
        /// </summary>
        private void DismissMultiselectionMode()
        {
            foreach (var item in Items)
            {
                item.IsSelected = false;
                item.SelectedFromContextMenu = false;
            }
            MultiSelection.IsSelectionActive = false;
        }
        
        /// <summary>
        /// Returning from another page reloads only when the sort depends on values that may have
        /// changed meanwhile. Otherwise the rows kept in memory are shown as they were.
        /// </summary>
        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.Back && SelectedSort.Data.ReloadOnChange)
            {
                await LoadItems();
            }
        }

        /// <summary>
        /// Move flow started from a row's context menu through MultiSelectionDelegate. It opens the
        /// destination picker with the current folder's id in its id list, moves the checked rows
        /// through CardOrNoteService and removes the moved rows locally.
        /// </summary>
        private async Task OnMoveOneItemCommand()
        {
            var selection = Items.Where(n => n.IsSelected).ToList();

            var destinationFolder =
                await MoveItemPopupPage.Show(IsNoteWorkflow ? HomeItemType.NoteFolderItem : HomeItemType.CardFolderItem, IsNoteWorkflow ? AppResources.MoveNotePageTitle : AppResources.MoveCardPageTitle, new[] { CurrentFolder.HomeItemId }, PopupNavigationService);

            // A null destination means the picker was cancelled. In that case only the
            // context-menu flag is cleared further down, and selection mode is left as it is.
            if (destinationFolder != null)
            {
                // Dismiss context menu
                selection.FirstOrDefault().SelectedFromContextMenu = false;

                var movedNotes = selection.Select(n => n.GetDto()).ToList();
                var result = await ExecuteBlocking(CardOrNoteService.MoveCardsOrNotes, movedNotes, destinationFolder.HomeItemId);
                // The service result is read as the list of items that could not be moved; null or
                // empty means everything moved. If ExecuteBlocking reports failure, nothing is
                // removed and selection mode stays open.
                if (result.Succeeded)
                {
                    var notMovedNote = result.Result;

                    if (notMovedNote == null || notMovedNote.Count == 0)
                    {
                        foreach (var item in selection)
                        {
                            var itemToDelete = Items.FirstOrDefault(x => x.HomeItemId == item.HomeItemId);
                            if (itemToDelete != null)
                            {
                                Items.Remove(itemToDelete);
                            }
                        }
                        // All note was moved
                        ModelChangeNotifier.NotifyMove(CurrentFolder.HomeItemId, destinationFolder.HomeItemId, movedNotes.Count);
                        // In this branch, only the destination folder gets a child-count
                        // notification, with the full requested count.
                        ModelChangeNotifier.NotifyChildCountChanged(destinationFolder.HomeItemId, movedNotes.Count);
                    }
                    else
                    {
                        foreach (var item in selection)
                        {
                            if (!notMovedNote.Any(n => n.HomeItemId == item.HomeItemId))
                            {
                                var itemToDelete = Items.FirstOrDefault(x => x.HomeItemId == item.HomeItemId);
                                if (itemToDelete != null)
                                {
                                    Items.Remove(itemToDelete);
                                }
                            }
                        }
                        // For example, with 5 rows selected and 2 returned as not moved, 3 rows
                        // are removed, both notifications carry 3, and the partial-error message
                        // is built from 2 and 3.
                        var movedCount = movedNotes.Count - notMovedNote.Count;
                        if (movedCount > 0)
                        {
                            ModelChangeNotifier.NotifyMove(CurrentFolder.HomeItemId, destinationFolder.HomeItemId, movedCount);
                            ModelChangeNotifier.NotifyChildCountChanged(destinationFolder.HomeItemId, movedCount);
                        }
                        // Every move failed when the not-moved count equals the selection size.
                        // Otherwise the format string receives the failed count first and the
                        // moved count second.
                        var msg = notMovedNote.Count == selection.Count ? (IsNoteWorkflow ? AppResources.CardOrNoteFolderPageMoveAllError : AppResources.CardOrNoteFolderDetailPageMoveAllError) : string.Format(IsNoteWorkflow ? AppResources.CardOrNoteFolderPageMoveSomeErrors : AppResources.CardOrNoteFolderDetailPageMoveSomeError, notMovedNote.Count, selection.Count -notMovedNote.Count);
                        await DialogServices.ShowErrorToast(msg);
                    }
                    
                    // Items was changed in place, bypassing its setter, so the progress button
                    // state is raised here by hand.
                    RaisePropertyChanged(nameof(IsProgressButtonEnabled));

                    DismissMultiselectionMode();
                }
            }
            else
            {
                var item = Items.FirstOrDefault(n => n.SelectedFromContextMenu);
                if (item != null)
                {
                    item.SelectedFromContextMenu = false;
                }
            }
        }

        /// <summary>
        /// Toolbar move for the rows checked in selection mode. The steps and the count arithmetic
        /// match OnMoveOneItemCommand, except that cancelling the picker ends selection mode.
        /// </summary>
        private async Task OnMoveItemsCommand()
        {
            var selection = Items.Where(n => n.IsSelected).ToList();

            var destinationFolder =
                await MoveItemPopupPage.Show(IsNoteWorkflow ? HomeItemType.NoteFolderItem : HomeItemType.CardFolderItem, IsNoteWorkflow ? AppResources.MoveNotePageTitle : AppResources.MoveCardPageTitle, new[] { CurrentFolder.HomeItemId }, PopupNavigationService);

            if (destinationFolder != null)
            {
                var movedNotes = selection.Select(n => n.GetDto()).ToList();
                var result = await ExecuteBlocking(CardOrNoteService.MoveCardsOrNotes, movedNotes, destinationFolder.HomeItemId);
                if (result.Succeeded)
                {
                    var notMovedNote = result.Result;

                    if (notMovedNote == null || notMovedNote.Count == 0)
                    {
                        foreach (var item in selection)
                        {
                            var itemToDelete =  Items.FirstOrDefault(x => x.HomeItemId == item.HomeItemId);
                            if (itemToDelete != null)
                            {
                                Items.Remove(itemToDelete);
                            }
                        }
                        // All note was moved
                        ModelChangeNotifier.NotifyMove(CurrentFolder.HomeItemId, destinationFolder.HomeItemId, movedNotes.Count);
                        ModelChangeNotifier.NotifyChildCountChanged(destinationFolder.HomeItemId, movedNotes.Count);
                    }
                    else
                    {
                        foreach (var item in selection)
                        {
                            if (!notMovedNote.Any(n => n.HomeItemId == item.HomeItemId))
                            {
                                var itemToDelete = Items.FirstOrDefault(x => x.HomeItemId == item.HomeItemId);
                                if (itemToDelete != null)
                                {
                                    Items.Remove(itemToDelete);
                                }
                            }
                        }
                        // The moved count is the requested count minus the rows the service
                        // returned. Notifications are skipped when nothing moved, and only the
                        // error toast follows.
                        var movedCount = movedNotes.Count - notMovedNote.Count;
                        if (movedCount > 0)
                        {
                            ModelChangeNotifier.NotifyMove(CurrentFolder.HomeItemId, destinationFolder.HomeItemId, movedCount);
                            ModelChangeNotifier.NotifyChildCountChanged(destinationFolder.HomeItemId, movedCount);
                        }

                        var msg = notMovedNote.Count == selection.Count ? (IsNoteWorkflow ? AppResources.CardOrNoteFolderPageMoveAllError : AppResources.CardOrNoteFolderDetailPageMoveAllError) : string.Format(IsNoteWorkflow ? AppResources.CardOrNoteFolderPageMoveSomeErrors : AppResources.CardOrNoteFolderDetailPageMoveSomeError, notMovedNote.Count, selection.Count - notMovedNote.Count);
                        await DialogServices.ShowErrorToast(msg);
                    }

                    RaisePropertyChanged(nameof(IsProgressButtonEnabled));

                    DismissMultiselectionMode();
                }
            }
            else
            {
                DismissMultiselectionMode();
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes the checked rows. The service result is read as the
        /// items that could not be deleted; those rows stay, and the rest are removed and announced
        /// one by one.
        /// </summary>
        private async Task OnDeleteItemsCommand()
        {
            var title = IsNoteWorkflow ? AppResources.CardOrNoteFolderDetailPageTitleDeleteNotes : AppResources.CardOrNoteFolderDetailPageTitleDeleteCards;
            if (await DialogServices.DisplayDeleteConfirmationAlertAsync(title))
            {
                var listToDelete = Items.Where(item => item.IsSelected).ToList();


                var result = await ExecuteBlocking(CardOrNoteService.DeleteCardsOrNotes, listToDelete.Select(item => item.GetDto()).ToList());
                if (result.Succeeded)
                {
                    var deleted = result.Result;

                    // When the returned list is as long as the request, nothing was deleted and
                    // the loop is skipped. For example, with 4 rows checked and 1 returned, 3 rows
                    // are removed, NotifyDeleted fires three times, the child count changes by -3,
                    // and the error toast is shown.
                    if (deleted == null || deleted.Count != listToDelete.Count)
                    {
                        //Only delete not reported cards/notes
                        foreach (var item in listToDelete)
                        {
                            if (deleted == null || !deleted.Any(nd => nd.HomeItemId == item.HomeItemId))
                            {
                                // Removal goes through the row itself rather than through
                                // Items.Remove.
                                item.DeleteItemFromParent();
                                ModelChangeNotifier.NotifyDeleted(item.HomeItemId);
                            }
                        }
                    }

                    // A null result counts as zero undeleted items, so the whole list is
                    // subtracted from the folder's child count.
                    var noDeleted = listToDelete.Count - (deleted?.Count ?? 0);
                    ModelChangeNotifier.NotifyChildCountChanged(CurrentFolder.HomeItemId, -noDeleted);


                    if (deleted?.Count > 0)
                    {
                        await DialogServices.ShowErrorToast(IsNoteWorkflow ? AppResources.ErrorToastCannotDeleteNotes : AppResources.ErrorToastCannotDeleteCards);
                    }
                    else
                    {
                        await DialogServices.ShowSuccesToast(IsNoteWorkflow ? AppResources.CardOrNoteDetailEditionPageDeletionNotesSuccesfully : AppResources.DeletionCardsSuccesfully);
                    }
                }

                // Selection mode ends even if the service call failed. If the confirmation is
                // declined, the selection is kept.
                DismissMultiselectionMode();
            }
        }

        /// <summary>
        /// Toggles a row's checkbox. Clearing SelectedFromContextMenu prevents the move flow in
        /// MultiSelectionDelegate, which checks that flag, from starting for this row.
        /// </summary>
        private void OnSelectItemCommand(FolderItemViewModel note)
        {
            note.IsSelected = !note.IsSelected;

            // force to dismiss Move action.
            note.SelectedFromContextMenu = false;

            RaisePropertiesChanged(nameof(SomethingSelected));
        }
        
        /// <summary>
        /// Creates a subfolder of the kind that matches the workflow, under the current folder. The
        /// new row is appended at the end without re-sorting; a null result means the popup was
        /// dismissed.
        /// </summary>
        private async Task OnNewNoteFolderCommand()
        {
            var folder = await AddNewFolderPopupPage.Show(AppResources.CardOrNoteFolderPageAddNoteFolder,
                AppResources.CardOrNoteFolderPageAddFolder,
                IsNoteWorkflow ? HomeItemType.NoteFolderItem : HomeItemType.CardFolderItem,
                CurrentFolder.HomeItemId,
                PopupNavigationService);

            if (folder != null)
            {
                Items.Add(CreateItemViewModel(folder));
            }
        }

        /// <summary>
        /// Each row gets the tap handler, the row menu from ContextActionHelper, a callback that
        /// removes it from whatever collection Items holds when the callback is called, and the
        /// shared selection delegate.
        /// </summary>
        private FolderItemViewModel CreateItemViewModel(HomeItemDTO item)
        {
            return new FolderItemViewModel(item, OnFolderItemTappedHandler, ContextActionHelper.DisplayItemOptions, itemViewModel => { Items?.Remove(itemViewModel); }, MultiSelection);
        }

        /// <summary>
        /// In selection mode, tapping a folder ends selection mode instead of selecting it, so only
        /// notes and cards can be checked. Outside selection mode, notes and cards open the detail
        /// page, and folders open a new instance of this page with the workflow, progress and
        /// read-only flags carried over.
        /// </summary>
        private async Task OnFolderItemTappedHandler(FolderItemViewModel item)
        {
            if (MultiSelection.IsSelectionActive)
            {
                if (item.HomeTypeDef == HomeItemType.NoteFolderItem ||
                    item.HomeTypeDef == HomeItemType.CardFolderItem)
                {
                    MultiSelection.IsSelectionActive = false;
                    return;
                }

                item.IsSelected = !item.IsSelected;
                // dismiss context menu selection
                item.SelectedFromContextMenu = false;

                RaisePropertiesChanged(nameof(SomethingSelected));
                return;
            }

            if (item.HomeTypeDef == HomeItemType.NoteItem || item.HomeTypeDef == HomeItemType.CardItem)
            {
                var noteDTOParams = new NavigationParameters
                {
                    { IsNoteWorkflowParameter, IsNoteWorkflow },
                    { "CardOrNote",item.GetDto() },
                    { IsReadOnlyWorkflowParameter, IsReadOnlyWorkflow }
                };
                await NavigationService.NavigateAsync(nameof(CardOrNoteDetailViewModel), noteDTOParams);
            }
            else if (item.HomeTypeDef == HomeItemType.NoteFolderItem || item.HomeTypeDef == HomeItemType.CardFolderItem)
            {
                var useCaseParams = new NavigationParameters
                {
                    { IsNoteWorkflowParameter, IsNoteWorkflow },
                    { ItemParameter, item.GetDto() },
                    { IsProgressVisibleItemParameter, IsProgressVisible },
                    { IsReadOnlyWorkflowParameter, IsReadOnlyWorkflow }
                };
                await NavigationService.NavigateAsync(nameof(CardOrNoteFolderDetailViewModel), useCaseParams);
            }
        }

        /// <summary>
        /// Three outcomes. If no media exists anywhere under the folder, an explanatory message is
        /// shown. If the score equals MissingScoreFolderScore, a scan prompt is shown. Otherwise
        /// the progress page opens. A failed service call falls through to the next check, so a
        /// failed score call leads to the progress page.
        /// </summary>
        private async Task OnShowProgressCommand()
        {
            var hasAnyMedia = await ExecuteBlocking(CardOrNoteService.IsFolderContainingMediaAsDescendant, CurrentFolder.GetDto(), HomeItemType.Unknown);
            if (hasAnyMedia.Succeeded && !hasAnyMedia.Result)
            {
                await DialogServices.ShowOkMessageAsync(AppResources.CardOrNoteProgressRevisionPageWithoutPageTitle, AppResources.CardOrNoteProgressRevisionPageWithoutPageTxt);
                return;
            }

            var folderScoreResult = await ExecuteBlocking(CardOrNoteService.GetFolderScore, CurrentFolder.GetDto());

            if (folderScoreResult.Succeeded && folderScoreResult.Result == FolderScoreDTO.MissingScoreFolderScore)
            {
                // VersionTracking from Xamarin.Essentials reports the version present at first
                // install. Only an exact match with this literal selects the first message set;
                // any other value shows the V2 set.
                if (VersionTracking.FirstInstalledVersion == "0.9")
                {
                    await DialogServices.ShowOkMessageAsync(IsNoteWorkflow
                            ? AppResources.NeedScanNoteToken
                            : AppResources.NeedScanCardToken,
                        IsNoteWorkflow
                            ? AppResources.NeedScanNoteMessage
                            : AppResources.NeedScanCardMessage, AppResources.OKDialogButton);
                }
                else
                {
                    await DialogServices.ShowOkMessageAsync(IsNoteWorkflow
                            ? AppResources.NeedScanNoteTokenV2
                            : AppResources.NeedScanCardTokenV2,
                        IsNoteWorkflow
                            ? AppResources.NeedScanNoteMessageV2
                            : AppResources.NeedScanCardMessageV2, AppResources.OKDialogButton);
                }
                
            }
            else
            {
                // The analytics event is sent before navigating, with a label chosen by the
                // workflow.
                AnalyticService.TrackDashboardActive(IsNoteWorkflow ? "Notes" : "Index Cards");
                await NavigationService.NavigateAsync(nameof(CardOrNoteProgressRevisionViewModel),
                    new NavigationParameters
                    {
                        {IsNoteWorkflowParameter, IsNoteWorkflow},
                        {ItemParameter, CurrentFolder.GetDto()}
                    });
            }
        }

        /// <summary>
        /// Pairs a secondary ordering step, applied after the HomeTypeDef ordering, with a flag
        /// saying whether item changes or returning to the page should trigger a refetch. The flag
        /// defaults to false.
        /// </summary>
        public class SortCondition
        {
            public SortCondition(Func<IOrderedEnumerable<FolderItemViewModel>, IOrderedEnumerable<FolderItemViewModel>> condition, bool reloadOnChange = false)
            {
                Condition = condition;
                ReloadOnChange = reloadOnChange;
            }

            public Func<IOrderedEnumerable<FolderItemViewModel>, IOrderedEnumerable<FolderItemViewModel>> Condition { get; }

            public bool ReloadOnChange { get; }
        }
    }
}
