/*
 * Lets the user browse linkable home items folder by folder, pick several of them and return the
 * picked DTOs through the popup helper. Navigation is a stack of frames: InitializeAsync pushes
 * the root frame, tapping a folder pushes a frame of its children, and Back pops one. The top
 * frame alone feeds Items, the selection count and the Add result. Items already in
 * currentAttachments are left out of every frame. A category filter narrows what Items shows, but
 * not what is counted or returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.ViewModels
{
    public class AddAttachmentsPopupViewModel : BlockingBase
    {
        /// <summary>
        /// One level of the browsing stack: the folder whose children are shown (null at the root)
        /// and the view models built for those children.
        /// </summary>
        private class Frame
        {
            public Frame(IEnumerable<FolderItemViewModel> items) : this (null, items)
            {
            }

            public Frame(HomeItemDTO folder, IEnumerable<FolderItemViewModel> items)
            {
                Folder = folder;
                // Copying into a list runs the deferred Where/Select from CreateNewFrame once, so
                // each item keeps a single view model and its IsSelected state; enumerating the
                // query again would build fresh, unselected view models.
                Items = new List<FolderItemViewModel>(items);
            }

            public HomeItemDTO Folder { get; }

            public List<FolderItemViewModel> Items { get; }
        }

        private readonly Stack<Frame> _frames;

        private readonly IEnumerable<HomeItemDTO> _currentAttachments;

        public AddAttachmentsPopupViewModel(
            IEnumerable<HomeItemDTO> currentAttachments,
            PopupHelper<List<HomeItemDTO>> helper)
            : base()
        {
            // Four is only the starting capacity; deeper folder levels grow the stack.
            _frames = new Stack<Frame>(4);
            _currentAttachments = currentAttachments;
            this.PopupHelper = helper;
            this.AddCommand = new XCommand(this.OnAddCommand);
            this.CloseCommand = new XCommand(this.OnCloseCommand);
            this.BackCommand = new XCommand(this.OnBackCommand);
            this.FilterCommand = new XCommand(this.OnFilterCommand);
            // Runs when an item's selection changes, so the Add button's enabled state and its
            // counted label stay current.
            this.MultiSelection = new MultiSelectionDelegate(() =>
            {
                this.RaisePropertiesChanged(nameof(SomethingSelected), nameof(AddCommandText));
            });
            // Selection mode is on for the whole life of the popup.
            this.MultiSelection.IsSelectionActive = true;
        }

        private PopupHelper<List<HomeItemDTO>> PopupHelper { get; }

        public ICommand AddCommand { get; }

        public ICommand CloseCommand { get; }

        public ICommand BackCommand { get; }

        public ICommand FilterCommand { get; }

        /// <summary>
        /// Before InitializeAsync pushes the root frame the stack is empty, so an empty array is
        /// returned instead of calling Peek, which would throw.
        /// </summary>
        public IEnumerable<FolderItemViewModel> AllCurrentItems => _frames.Count > 0
            ? _frames.Peek().Items
            : Array.Empty<FolderItemViewModel>();

        /// <summary>
        /// A null filter or AllItems shows everything; any other category keeps only the items for
        /// which DoesMatchFilter is true.
        /// </summary>
        public IEnumerable<FolderItemViewModel> Items =>
            this.FilterSelected == null || this.FilterSelected.Data == CategoryType.AllItems
                ? this.AllCurrentItems
                : this.AllCurrentItems.Where(this.DoesMatchFilter);

        public OptionsPopupItem<CategoryType> FilterSelected
        {
            get => _filterSelected;
            set
            {
                var oldValue = _filterSelected;
                // SetProperty returns true only when the value changed. It then also raises Items
                // so the list re-filters, and the Selected flag moves from the old option to the
                // new one so that only one option shows as chosen.
                if (this.SetProperty(ref _filterSelected, value, nameof(FilterSelected), nameof(Items)))
                {
                    if (oldValue != null)
                    {
                        oldValue.Selected = false;
                    }
                    _filterSelected.Selected = true;
                }
            }
        }

        public MultiSelectionDelegate MultiSelection { get; }

        /// <summary>
        /// This and AddCommandText count selections in the top frame only, including items the
        /// current filter hides.
        /// </summary>
        public bool SomethingSelected => this.AllCurrentItems.Any(item => item.IsSelected);

        /// <summary>
        /// Three selected items, for example, give the one-or-more text formatted with 3; with none
        /// selected the plain attach text is used.
        /// </summary>
        public string AddCommandText => this.SomethingSelected
            ? string.Format(AppResources.AddAttachmentsPopupPageAttachOneOrMore, this.AllCurrentItems.Count(item => item.IsSelected))
            : AppResources.AddAttachmentsPopupPageAttach;

        /// <summary>
        /// One frame means the root list; before initialization the count is zero and this is also
        /// true.
        /// </summary>
        public bool IsRootFolder => _frames.Count <= 1;

        /// <summary>
        /// Needs more than two options, that is AllItems plus at least two categories; with
        /// AllItems and Notes alone the filter button stays hidden. Filters are offered only at the
        /// root.
        /// </summary>
        public bool ShowFilters => this.IsRootFolder && _availableCategories != null && _availableCategories.Length > 2;

        /// <summary>
        /// At the root the stack holds zero or one frames, so Peek is reached only when a folder
        /// frame is on top and its Folder is set.
        /// </summary>
        public string Title => this.IsRootFolder ? AppResources.AddAttachmentsPageTitle : _frames.Peek().Folder.Title;

        /// <summary>
        /// Categories load before the root frame is pushed, so FilterSelected is already set when
        /// the push raises Items.
        /// </summary>
        public async Task InitializeAsync()
        {
            var folders = await CalendarEventService.ListOfLinkableRootHomeItems();
            await this.RefreshCategories();
            this.PushFrame(this.CreateNewFrame(null, folders.ToList()));
        }

        /// <summary>
        /// Builds the filter options: a fixed AllItems entry first, then one entry per category the
        /// service reports, with its item count.
        /// </summary>
        private async Task RefreshCategories()
        {
            var filters = await  CalendarEventService.ListOfLinkableHomeItemCountPerCategory();
            var categoryItems = new List<OptionsPopupItem<CategoryType>>();

            categoryItems.Add(new OptionsPopupItem<CategoryType>
            {
                Title = AppResources.MainPageCategoryAllFiles,
                Icon = "\uE923",
                Data = CategoryType.AllItems
            });

            foreach (var filter in filters)
            {
                var categoryType = CategoryHelpers.GetCategoryType(filter);
                categoryItems.Add(new OptionsPopupItem<CategoryType>
                {
                    Title = CategoryHelpers.GetCategoryLabel(categoryType),
                    Icon = CategoryHelpers.GetCategoryIcon(categoryType),
                    Data = categoryType,
                    ItemQuantity = filter.Count,
                    IsDestructive = filter.Deleted,
                    IsCountVisible = categoryType != CategoryType.AllItems,
                });
            }
            // After the options are replaced, the previous choice is kept if an option with the
            // same Data still exists. Otherwise it falls back to AllItems, which First always
            // finds because that entry was added first.
            _availableCategories = categoryItems.ToArray();
            this.RaisePropertyChanged(nameof(ShowFilters));
            var currentFilter = this.FilterSelected;
            OptionsPopupItem<CategoryType> selectedFilter = null;
            if (currentFilter != null)
            {
                selectedFilter = _availableCategories.FirstOrDefault(c => c.Data == currentFilter.Data);
            }
            this.FilterSelected = selectedFilter ?? _availableCategories.First(c => c.Data == CategoryType.AllItems);
        }

        /// <summary>
        /// Only the selected items of the visible folder are returned, converted back to DTOs; with
        /// nothing selected the list is empty.
        /// </summary>
        private async Task OnAddCommand()
        {
            var result = this.AllCurrentItems
                .Where(item => item.IsSelected)
                .Select(item => item.GetDto())
                .ToList();
            await this.PopupHelper.ClosePopupAsync(result);
        }

        private async Task OnCloseCommand()
        {
            // Closes with null rather than a list, unlike Add, which always passes a list.
            await this.PopupHelper.ClosePopupAsync(null);
        }

        private void OnBackCommand()
        {
            // The root frame is never popped; PopFrame peeks at the frame below, and that would
            // throw on an empty stack.
            if (this._frames.Count > 1)
            {
                this.PopFrame();
            }
        }

        private async Task OnItemTappedCommand(FolderAttachmentViewModel item)
        {
            // Tapping a file does nothing here; only a folder opens a new frame with its children.
            if (!item.IsFolder)
            {
                return;
            }

            var items = await HomeItemService.ListFromParent(item.HomeItemId);
            var frame = this.CreateNewFrame(item, items);
            this.PushFrame(frame);
        }

        private async Task OnFilterCommand()
        {
            // The as-cast gives null when the options popup returns nothing of this type, and the
            // filter then stays unchanged.
            var result = await OptionsPopupPage
                .Show(AppResources.MainPageCategoriesTitle, _availableCategories, this.PopupHelper.Navigation)
                as OptionsPopupItem<CategoryType>;
            if (result != null)
            {
                this.FilterSelected = result;
            }
        }

        private Frame CreateNewFrame(FolderItemViewModel parent, List<HomeItemDTO> items)
        {
            // Children already attached are filtered out by HomeItemId before view models are
            // built; the Frame constructor materializes this query.
            IEnumerable<FolderItemViewModel> folderItems = items
                .Where(this.IsNotAlreadyAttached)
                .Select(x => new FolderAttachmentViewModel(x, OnItemTappedCommand, this.MultiSelection));

            // The root frame has no parent, so its Folder stays null and Title uses the fixed root
            // text.
            return new Frame(parent?.GetDto(), folderItems);
        }

        private void PushFrame(Frame frame)
        {
            _frames.Push(frame);
            // Every property derived from the top frame is raised, since the visible list, title,
            // root state and selection count all change together.
            RaisePropertiesChanged(nameof(Items), nameof(IsRootFolder), nameof(ShowFilters), nameof(Title),
                nameof(SomethingSelected), nameof(AddCommandText));
        }

        private Frame PopFrame()
        {
            // Selections in the popped folder are dropped with it, and those in the folder being
            // returned to are cleared, so the count starts again at zero.
            var result = _frames.Pop();
            var parent = _frames.Peek();
            foreach (FolderItemViewModel item in parent.Items)
            {
                item.IsSelected = false;
            }
            RaisePropertiesChanged(nameof(Items), nameof(IsRootFolder), nameof(ShowFilters), nameof(Title),
                nameof(SomethingSelected), nameof(AddCommandText));
            return result;
        }


        private OptionsPopupItem<CategoryType>[] _availableCategories;
        private OptionsPopupItem<CategoryType> _filterSelected;

        /// <summary>
        /// Unknown categories match nothing; for example Notes keeps notes and their folders.
        /// </summary>
        public bool DoesMatchFilter(FolderItemViewModel item) => FilterSelected.Data switch
        {
            CategoryType.FlashCards => item.HomeTypeDef is HomeItemType.RevisionSheet or HomeItemType.Summary or HomeItemType.FlashCardFolder or HomeItemType.FlashCardDeck or HomeItemType.FlashCard,
            CategoryType.Notes => item.HomeTypeDef is HomeItemType.Note or HomeItemType.AudioNote or HomeItemType.NoteFolder,
            CategoryType.Cards => item.HomeTypeDef is HomeItemType.CardA or HomeItemType.CardB or HomeItemType.CardFolder or HomeItemType.Card,
            CategoryType.AllItems => true,
            _ => false,
        };

        /// <summary>
        /// A null attachment list excludes nothing; otherwise an item is hidden when any current
        /// attachment has the same HomeItemId.
        /// </summary>
        private bool IsNotAlreadyAttached(HomeItemDTO item)
        {
            return _currentAttachments == null || !_currentAttachments.Any(i => i.HomeItemId == item.HomeItemId);
        }
    }
}
