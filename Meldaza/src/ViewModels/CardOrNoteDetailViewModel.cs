/*
 * Drives the detail screen that shows the pages of one card or note. Before loading,
 * OnSynchronizeAsync picks a page sync type from the navigated item. OnInitializeCardOrNoteAsync
 * then loads the item and its pages, chooses the visible page and, in search flow, fetches the
 * found tag words of that page. Moving to another page through CurrentPage fetches its tags in the
 * background and caches them in Tags by page position. A Watch callback only marks pages dirty,
 * and OnNavigatedToAsync reloads them on the next return; each load path re-reads the reminder of
 * the current page.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Meldaza.Helpers;
using main_shared.DAO.DTOAdapters;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Search;
using main_shared.Services;
using mobile_handler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Runtime.InteropServices;
using Meldaza.Views.Popups;
using Rg.Plugins.Popup.Services;

namespace Meldaza.ViewModels
{
    public partial class CardOrNoteDetailViewModel : CardOrNoteViewModelBase
    {
        /// <summary>
        /// Navigation parameter keys. The page number is 1-based, and IsSearchFlowParmeter also
        /// serves as the property name that IsSearchFlow passes to SetProperty.
        /// </summary>
        public const string CardOrNoteParameter = nameof(CardOrNote);
        public const string PageNumberParameter = nameof(PageNumber);
        public const string IsSearchFlowParmeter = nameof(IsSearchFlow);

        CardOrNote _currentCardOrNote;
        ObservableCollection<CardOrNotePage> _pages;
        CardOrNotePage _currentPage;
        bool _areAnnotationsActivated;
        bool _arePagesDirty;
        bool _isZoomed;
        bool _isSearchFlow;
        bool _hasReminder;
        bool _isLandscape;
        List<FoundTagWordsDTO> _currentTags;

        /// <summary>
        /// Found tag words cached per page, keyed by the page's position in Pages rather than by
        /// its Id. It is filled by the initial search-flow load and by GetTagsFromDictionary.
        /// </summary>
        readonly Dictionary<int, List<FoundTagWordsDTO>> Tags;

        public CardOrNoteDetailViewModel(INavigationService navigationService, IEventAggregator eventAggregator) : base(navigationService, eventAggregator)
        {
            EditCommand = new XCommand(OnEditCommand);
            ShareCommand = new XCommand(OnShareCommand);
            AnnotationsCommand = new XCommand(OnAnnotationsCommand);
            SetReminderCommand = new XCommand(OnSetReminderCommand);
            OpenStatusCommand = new XCommand(OnOpenStatusCommand);
            Tags = new Dictionary<int, List<FoundTagWordsDTO>>();
        }

        public ICommand EditCommand { get; }
        public ICommand ShareCommand { get; }
        public ICommand AnnotationsCommand { get; }
        public ICommand SetReminderCommand { get; }

        public ICommand OpenStatusCommand { get; }
        public ICommand ZoomImageCommand { get; }
        public ICommand TapItemCommand { get; }

        public CardOrNotePage CurrentPage
        {
            get => _currentPage;
            set
            {
                // HasReminder is listed as a dependency because its getter reads
                // CurrentPage.AlertId. Tags are fetched only when SetProperty reports a change and
                // the screen came from search.
                if (SetProperty(ref _currentPage, value, dependencies: new[] { nameof(HasReminder) }))
                {
                    if (IsSearchFlow)
                    {
                        // Runs on a thread-pool task that is not awaited, so the setter returns at
                        // once and CurrentTags updates later. GetTagsFromDictionary drops the
                        // result if the user has moved on by then.
                        Task.Run(async () => await ExecuteBlocking(GetTagsFromDictionary, value));
                    }
                }
            }
        }

        public CardOrNote CurrentCardOrNote
        {
            get => _currentCardOrNote;
            set => SetProperty(ref _currentCardOrNote, value);
        }

        public ObservableCollection<CardOrNotePage> Pages
        {
            get => _pages;
            set => SetProperty(ref _pages, value);
        }

        public bool AreAnnotationsActivated
        {
            get => _areAnnotationsActivated;
            set => SetProperty(ref _areAnnotationsActivated, value);
        }

        public bool IsSearchFlow
        {
            get => _isSearchFlow;
            set => SetProperty(ref _isSearchFlow, value, IsSearchFlowParmeter);
        }

        public bool HasReminder
        {
            // True only when there is a current page whose AlertId is neither empty nor "0"; for
            // example, AlertId "0" or no page gives false. The getter reads AlertId, not
            // _hasReminder.
            get => CurrentPage != null && (
                (!string.IsNullOrEmpty(CurrentPage.AlertId)
                && !CurrentPage.AlertId.Equals("0"))
                );
            set => SetProperty(ref _hasReminder, value);
        }

        public bool IsZoomed
        {
            get => _isZoomed;
            set => SetProperty(ref _isZoomed, value);
        }

        public bool IsLandscape
        {
            get => _isLandscape;
            set => SetProperty(ref _isLandscape, value);
        }

        public List<FoundTagWordsDTO> CurrentTags
        {
            get => _currentTags;
            set => SetProperty(ref _currentTags, value);
        }


        /// <summary>
        /// Shows the tags of a page, taking them from the Tags cache when possible and otherwise
        /// asking the note or card search service. A null page does nothing.
        /// </summary>
        private async Task GetTagsFromDictionary(CardOrNotePage page)
        {
            if (page != null)
            {
                int indx = Pages.IndexOf(page);
                List<FoundTagWordsDTO> tags = new List<FoundTagWordsDTO>();
                // A cache hit is used only while the page is still current. On a miss TryGetValue
                // leaves tags null, so if the search then returns null, that null is what gets
                // cached and shown.
                if (Tags.TryGetValue(indx, out tags) && page == CurrentPage)
                {
                    CurrentTags = tags;
                }
                else
                {
                    // Notes and cards have separate search calls; the page Id is passed either
                    // way.
                    if (CurrentCardOrNote.IsNote)
                    {
                            IEnumerable<FoundTagWordsDTO> res = await SearchService.GetFoundTagWordsOfNotePage(page.Id);
                            if (res != null)
                            {
                                tags = res.ToList();
                            }
                    }
                    else
                    {
                            IEnumerable<FoundTagWordsDTO> res = await SearchService.GetFoundTagWordsOfCardPage(page.Id);
                            if (res != null)
                            {
                                tags = res.ToList();
                            }
                    }
                    // The result is cached and shown only when the user is still on this page
                    // once the search returns.
                    if (page == CurrentPage)
                    {
                        // The position is looked up again in Pages as it stands after the await.
                        indx = Pages.IndexOf(page);
                        Tags.Add(indx, tags);
                        CurrentTags = tags;
                    }
                }
            }
        }


        protected override bool SynchronizationRequired => true;



        /// <summary>
        /// Chooses which pages to sync for the navigated item. Without a HomeItemDTO parameter
        /// nothing is synced and a completed true is returned.
        /// </summary>
        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            if (parameters.TryGetValue(CardOrNoteParameter, out HomeItemDTO homeItem))
            {
                // Only the presence of the IsTrashFlow key matters, not its value; it switches to
                // the deleted-pages variant.
                bool flowTrash = parameters.ContainsKey(nameof(IsTrashFlow));
                SynchroPagesType syncType;

                // NOTE and NOTE_PAGE map to note pages; every other item type maps to card pages.
                if (homeItem.HomeTypeDef == HomeItemType.NOTE || homeItem.HomeTypeDef == HomeItemType.NOTE_PAGE)
                {
                    syncType = flowTrash ? SynchroPagesType.DELETED_NOTES_PAGES : SynchroPagesType.NOTES_PAGES;
                }
                else
                {
                    syncType = flowTrash ? SynchroPagesType.DELETED_CARDS_PAGES : SynchroPagesType.CARDS_PAGES;
                }

                return SynchronisationService.SynchronisationPagesViewAsync(syncType, homeItem.HomeItemId, cancellationToken);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Reloads the pages, keeping the current page by Id, then re-reads its reminder. A
        /// reminder counts only when its date is later than now, and a null CurrentPage passes a
        /// null Id.
        /// </summary>
        protected override async Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            await ReloadPages();

            //Check if page has a pending reminder
            if (CurrentCardOrNote.IsNote)
            {
                DateTimeOffset? reminderDate = await ReminderService.GetNotePageReminder(CurrentPage?.Id);
                if (reminderDate is not null && reminderDate > DateTime.Now)
                {
                    HasReminder = true;
                }
                else
                    HasReminder = false;
            }
            else
            {
                DateTimeOffset? reminderDate = await ReminderService.GetCardPageReminder(CurrentPage?.Id);
                if (reminderDate is not null && reminderDate > DateTime.Now)
                {
                    HasReminder = true;
                }
                else
                    HasReminder = false;
            }
        }

        /// <summary>
        /// Maps an item type to the label sent to analytics; for example, NOTE gives "Notes". Some
        /// types share a label, such as FLASHCARD_FOLDER and FLASHCARD_DECK. Any type without a
        /// case, like NOTE_PAGE, yields null. This file calls it only for CARD and NOTE.
        /// </summary>
        string GetProducTypeFromItemtype(HomeItemType homeItem)
        {
            string producType = null;
            switch (homeItem)
            {
                case HomeItemType.CARD_FOLDER:
                    producType = "Index Cards Folders";
                    break;
                case HomeItemType.NOTE_FOLDER:
                    producType = "Note Folders";
                    break;
                case HomeItemType.NOTE:
                    producType = "Notes";
                    break;
                case HomeItemType.CARD:
                    producType = "Index Cards";
                    break;

                case HomeItemType.FLASHCARD:
                    producType = "Flashcards";
                    break;
                case HomeItemType.FLASHCARD_FOLDER:
                    producType = "Flashcards Folders";
                    break;
                case HomeItemType.FLASHCARD_DECK:
                    producType = "Flashcards Folders";
                    break;
                case HomeItemType.DIARY_PAGE:
                    producType = "Dairy Pages";
                    break;
                case HomeItemType.DIARY_MULTIPAGE:
                    producType = "Dairy Folders";
                    break;
                case HomeItemType.DIARY_YEAR_PAGE:
                    producType = "Dairy Folders";
                    break;
                case HomeItemType.DIARY:
                    producType = "Dairy";
                    break;
                case HomeItemType.MEMO:
                    producType = "Memos";
                    break;
            }
            return producType;
        }

        protected override async Task OnInitializeCardOrNoteAsync(INavigationParameters parameters)
        {
            if (parameters.TryGetValue(CardOrNoteParameter, out HomeItemDTO homeItem))
            {
                // Opening a whole card or note is tracked and loads it by its own Id. Opening a
                // single page loads the parent card or note by the page Id, without tracking.
                if(homeItem.HomeTypeDef==HomeItemType.CARD || homeItem.HomeTypeDef == HomeItemType.NOTE)
                {
                    AnalyticService.TrackItemOpen(GetProducTypeFromItemtype(homeItem.HomeTypeDef));
                    CurrentCardOrNote = await CardOrNoteService.GetByIdAsync(homeItem.HomeItemId);
                }
                else if(homeItem.HomeTypeDef == HomeItemType.NOTE_PAGE || homeItem.HomeTypeDef == HomeItemType.CARD_PAGE)
                {
                    CurrentCardOrNote = await CardOrNoteService.GetCardOrNoteForPageByIdAsync(homeItem.HomeItemId);
                }


                List<CardOrNotePage> pages = await CardOrNoteService.GetPagesForCardOrNoteAsync(CurrentCardOrNote.Id);
                // A null page list leaves Pages as it was, and the visible page chosen below
                // becomes null.
                if (pages != null)
                {
                    Pages = new ObservableCollection<CardOrNotePage>(pages);
                }
                
                CardOrNotePage visiblePage;
                // For example, pageNumber 3 selects pages[2]. A missing or non-positive number
                // falls back to the first page, or to null for an empty list.
                if (parameters.TryGetValue(PageNumberParameter, out int pageNumber) && pageNumber > 0)
                {
                    //Pages are 1 indexed
                    visiblePage = pages?[pageNumber-1];
                }
                else
                {
                    visiblePage = pages?.FirstOrDefault();
                }

                // Annotations are switched on for a page with a BlobLayerId; nothing here switches
                // them off.
                if (visiblePage?.BlobLayerId != null)
                {
                    AreAnnotationsActivated = true;
                }

                // Set before IsSearchFlow is read from the parameters. On a fresh view model the
                // setter's tag fetch therefore does not run for this first page, so it is loaded
                // explicitly below.
                CurrentPage = visiblePage;

                // Changes to this item's pages only set a flag here. The reload itself happens in
                // OnNavigatedToAsync, when the screen is shown again.
                Watch(homeItem.HomeItemId, ModelChangeType.PagesChanged, _ =>
                {
                    _arePagesDirty = true;
                });

                // Reads straight into the field, so IsSearchFlow raises no change. The block runs
                // whenever the key is present, even when its value is false, and it needs
                // visiblePage to be non-null.
                if (parameters.TryGetValue(IsSearchFlowParmeter, out _isSearchFlow))
                {

                    if (CurrentCardOrNote.IsNote)
                    {
                        IEnumerable<FoundTagWordsDTO> res = await SearchService.GetFoundTagWordsOfNotePage(visiblePage.Id);
                        if (res != null)
                        {
                            CurrentTags = res.ToList();
                            // Tags for the page opened first are stored under its position in
                            // Pages, so this entry lines up with the cache lookup.
                            Tags.Add(Pages.IndexOf(visiblePage), CurrentTags);
                        }
                    }
                    else
                    {
                        IEnumerable<FoundTagWordsDTO> res = await SearchService.GetFoundTagWordsOfCardPage(visiblePage.Id);
                        if (res != null)
                        {
                            CurrentTags = res.ToList();
                            Tags.Add(Pages.IndexOf(visiblePage), CurrentTags);
                        }
                    }
                }

                // Same reminder rule as OnReloadAsync: only a date later than now sets HasReminder
                // to true.
                if (CurrentCardOrNote.IsNote)
                {
                    DateTimeOffset? reminderDate = await ReminderService.GetNotePageReminder(CurrentPage?.Id);
                    if (reminderDate is not null && reminderDate > DateTime.Now)
                    {
                        HasReminder = true;
                    }
                    else
                        HasReminder = false;
                }
                else
                {
                    DateTimeOffset? reminderDate = await ReminderService.GetCardPageReminder(CurrentPage?.Id);
                    if (reminderDate is not null && reminderDate > DateTime.Now)
                    {
                        HasReminder = true;
                    }
                    else
                        HasReminder = false;
                }

                // Locks the device to landscape for a landscape page through the platform
                // IOrientationLockService; nothing in this file unlocks it.
                if (visiblePage?.LandscapeMode ?? false)
                {
                    DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Landscape);
                }
            }
        }

        /// <summary>
        /// Reloads the pages only if the Watch callback flagged them, and clears the flag after the
        /// reload finishes. The reminder of the current page is re-read on every return.
        /// </summary>
        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            if (_arePagesDirty)
            {
                await ExecuteBlocking(ReloadPages);
                _arePagesDirty = false;
            }

            if (CurrentCardOrNote.IsNote)
            {
                DateTimeOffset? reminderDate = await ReminderService.GetNotePageReminder(CurrentPage?.Id);
                if (reminderDate is not null && reminderDate > DateTime.Now)
                {
                    HasReminder = true;
                }
                else
                    HasReminder = false;
            }
            else
            {
                DateTimeOffset? reminderDate = await ReminderService.GetCardPageReminder(CurrentPage?.Id);
                if (reminderDate is not null && reminderDate > DateTime.Now)
                {
                    HasReminder = true;
                }
                else
                    HasReminder = false;
            }
        }

        protected override Task OnNavigatedFromAsync(INavigationParameters parameters)
        {
            return base.OnNavigatedFromAsync(parameters);
        }

        /// <summary>
        /// Rebuilds Pages from the service and reselects the page with the same Id as before,
        /// falling back to the first page. For example, if the current page with Id 7 was removed,
        /// res[0] becomes current, and an empty list gives null. A null result leaves everything
        /// unchanged.
        /// </summary>
        async Task ReloadPages()
        {
            List<CardOrNotePage> res = await CardOrNoteService.GetPagesForCardOrNoteAsync(CurrentCardOrNote.Id);
            if (res != null)
            {
                CardOrNotePage oldPage = null;

                if (CurrentPage != null)
                {
                    for (int i = 0; i < res.Count; i++)
                    {
                        if (res[i].Id == CurrentPage.Id)
                        {
                            oldPage = res[i];
                            break;
                        }
                    }
                }

                if (oldPage == null && res.Count > 0)
                {
                    oldPage = res[0];
                }

                // Pages is replaced before CurrentPage is set, so a tag fetch triggered by the
                // setter looks the page up in the new collection.
                Pages = new ObservableCollection<CardOrNotePage>();
                for (int i = 0; i < res.Count(); i++)
                {
                    Pages.Add(res[i]);
                }
                CurrentPage = oldPage;
            }
        }

        /// <summary>
        /// Opens the edition screen for the whole card or note, passing its Id and the workflow
        /// flag. The edit is tracked as either a note edit or a card edit.
        /// </summary>
        async Task OnEditCommand()
        {
            AnalyticService.TrackPageEdit(CurrentCardOrNote.IsNote);
            NavigationParameters parameters = new NavigationParameters
            {
                { "CardOrNoteId", CurrentCardOrNote.Id },
                { IsNoteWorkflowParameter, IsNoteWorkflow }
            };

            await NavigationService.NavigateAsync(nameof(CardOrNoteDetailEditionViewModel), parameters);
        }

        void OnAnnotationsCommand()
        {
            // Flips the flag that the initial load sets for pages with a BlobLayerId.
            AreAnnotationsActivated = !AreAnnotationsActivated;
        }
    }
}
