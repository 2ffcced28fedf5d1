/*
 * Drives a screen for picking pages from the notes or cards in one folder. On initialization it
 * reads the folder id from the navigation parameters, loads that folder's browsing list and wraps
 * each item as a group of pages, all given the same view size. Tapping a page toggles its
 * selection and recomputes ShowOptions, which in turn enables or disables the copy and move
 * commands. Copy and move go back to the previous page with the selected pages under the Copy or
 * Move key, and the sync command syncs one item and then reloads the whole list using the folder
 * id kept from initialization.
 */
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    public class SelectCardOrNoteFilesViewModel : CardOrNoteViewModelBase
    {
        /// <summary>
        /// The caller passes the folder id under FolderId; the previous page receives a List of
        /// CardOrNotePage under Copy or Move when this page goes back.
        /// </summary>
        public const string FolderIdParameter = "FolderId";
        public const string CopyReturnParameter = "Copy";
        public const string MoveReturnParameter = "Move";

        /// <summary>
        /// Each group is one note or card, holding its pages; it is replaced as a whole on load and
        /// after a sync.
        /// </summary>
        private ObservableCollection<CardOrNoteBrwosingGrouped> _items;
        private bool _showOptions;
        /// <summary>
        /// Set during initialization and reused by the sync reload, so both load the same folder.
        /// </summary>
        private string _folderId;

        public SelectCardOrNoteFilesViewModel(INavigationService navigationService) :
            base(navigationService, null)
        {
            CloseCommand = new XCommand(OnCloseCommand);
            PageSelectionCommand = new XCommand<CardOrNotePage>(OnPageSelectionCommand);
            // Forms' Button takes IsEnabled from its command: both run only with pages ticked.
            CopyFilesCommand = new XCommand(OnCopyFilesCommand, () => ShowOptions);
            MoveNotesCommand = new XCommand(OnMoveNotesCommand, () => ShowOptions);
            SyncPagesCommand = new XCommand<CardOrNoteBrwosingGrouped>(OnSyncPagesCommand);
        }

        public ICommand CloseCommand { get; }
        public ICommand PageSelectionCommand { get; }
        public ICommand CopyFilesCommand { get; }
        public ICommand MoveNotesCommand { get; }
        public ICommand SyncPagesCommand { get; }

        public ObservableCollection<CardOrNoteBrwosingGrouped> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public bool ShowOptions
        {
            get => _showOptions;
            set
            {
                // SetProperty returns true only on a real change, so the two buttons re-query
                // CanExecute only when ShowOptions flips.
                if (SetProperty(ref _showOptions, value))
                {
                    ((XCommand)CopyFilesCommand).ChangeCanExecute();
                    ((XCommand)MoveNotesCommand).ChangeCanExecute();
                }
            }
        }
        protected override async Task OnInitializeCardOrNoteAsync(INavigationParameters parameters)
        {
            this._folderId = parameters.GetValue<string>(FolderIdParameter);
            var items = await this.CardOrNoteService.GetBrowsingList(this._folderId);
            // When the service returns null, Items is left as it was, which is null on first load.
            if (items != null)
            {
                // The same size arguments are used again in the sync reload, so changing the
                // layout means changing both calls.
                var viewSize = CardOrNotePage.CalculateViewSize(3, 1.493882807469414, 8);
                this.Items = new ObservableCollection<CardOrNoteBrwosingGrouped>(items.Select(b => new CardOrNoteBrwosingGrouped(b, viewSize)));
            }
        }

        private void OnPageSelectionCommand(CardOrNotePage item)
        {
            // Selection lives on the page objects themselves, which GetSelectedPages later reads.
            item.IsSelected = !item.IsSelected;
            // Stops at the first group with any selected page and sets true; each group without
            // one sets false, so the final value is false only when no group has a selection. For
            // example, with groups A (none selected) and B (one selected), A sets false and then B
            // sets true and stops the loop. An empty Items leaves ShowOptions unchanged.
            foreach (var noteBrowser in this.Items)
            {
                if (noteBrowser.Where(x => x.IsSelected).Count() > 0)
                {
                    this.ShowOptions = true;
                    break;
                }
                else
                {
                    this.ShowOptions = false;
                }
            }
        }

        private async Task OnSyncPagesCommand(CardOrNoteBrwosingGrouped item)
        {

            // The first page decides whether the item is a note or a card; an item with no pages
            // is skipped and not synced at all.
            var cardOrNotePage = item.FirstOrDefault();

            if (cardOrNotePage != null)
            {
                var type = cardOrNotePage.IsNote ? main_shared.ModelsDTO.Attributes.SynchroPagesType.NotePages : main_shared.ModelsDTO.Attributes.SynchroPagesType.CardPages;
                // The group id is the browsing item's id, so the sync targets the whole note or
                // card rather than a single page.
                var isSync = await this.SynchronisationService.SynchronisationPagesViewAsync(type, item.Id);

                if (isSync)
                {
                    // The list is reloaded only when the sync reports success; the new groups
                    // replace Items, so the view rebinds to whatever the service now returns.
                    var items = await this.CardOrNoteService.GetBrowsingList(this._folderId);
                    if (items != null)
                    {
                        var viewSize = CardOrNotePage.CalculateViewSize(3, 1.493882807469414, 8);
                        this.Items = new ObservableCollection<CardOrNoteBrwosingGrouped>(items.Select(b => new CardOrNoteBrwosingGrouped(b, viewSize)));
                    }
                }

            }
        }

        private async Task OnCloseCommand()
        {
            await this.NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Sends the selection back under the Move key; the previous page decides what moving
        /// means.
        /// </summary>
        private async Task OnMoveNotesCommand()
        {
            var parameters = new NavigationParameters
            {
                { MoveReturnParameter, this.GetSelectedPages() }
            };

            await this.NavigationService.GoBackAsync(parameters);
        }

        /// <summary>
        /// Same as move, but under the Copy key.
        /// </summary>
        private async Task OnCopyFilesCommand()
        {
            var parameters = new NavigationParameters
            {
                { CopyReturnParameter, this.GetSelectedPages() }
            };

            await this.NavigationService.GoBackAsync(parameters);
        }

        private List<CardOrNotePage> GetSelectedPages()
        {
            // Flattens across groups, keeping group order and then page order within each group;
            // the result is empty when nothing is selected.
            return this.Items.SelectMany(nb => nb.Where(p => p.IsSelected)).ToList();
        }

        /// <summary>
        /// A List subclass so a grouped list view can show one header (id, title, date, colour)
        /// above each item's pages.
        /// </summary>
        public class CardOrNoteBrwosingGrouped : List<CardOrNotePage>
        {
            public CardOrNoteBrwosingGrouped(CardOrNoteBrowsing note, Size size)
            {
                Id = note.Id;
                Title = note.Title;
                CreationDate = note.CreationDate;
                ColorValue = note.ColorValue;
                // Sets ViewSize on the page objects themselves and then adds those same instances,
                // so selection changes on them are what GetSelectedPages later sees.
                note.Pages.ForEach(p =>
                {
                    p.ViewSize = size;
                });
                this.AddRange(note.Pages);
            }

            #region Public Properties
            public string Id { get; set; }
            public string Title { get; set; }
            public DateTimeOffset CreationDate { get; set; }
            public int? ColorValue { get; set; }
            #endregion
        }
    }
}
