/*
 * Base for folder screens whose contents come from a fixed source: a subclass supplies GetItems,
 * FolderName and ContextActionHelper. Initialization and reload both call GetItems and replace
 * Items with a new collection of rows built by CreateViewModel. Each row gets the tap router, the
 * subclass's options menu and a callback that removes it from Items. The tap router picks a detail
 * screen from the row's HomeTypeDef, and ShouldItemsBeOpenedAsReadonly changes both which branch a
 * note or card takes and the flag passed to folder screens.
 */
using main_shared.Domain.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Events;
using Prism.Navigation;
using Meldaza.Services;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// Base for special folder screens. Subclasses give the item source, the title and the options
    /// menu, and can ask for items to open read-only.
    /// </summary>
    public abstract class SpecialFolderViewModelBase : ViewModelBase
    {
        /// <summary>
        /// The helper is read in CreateViewModel while each row is built, so subclasses must have
        /// it ready before initialization loads the items.
        /// </summary>
        protected abstract FolderItemContextActionHelper ContextActionHelper { get; }
        /// <summary>
        /// Read only in initialization to set Title, so a changed value shows up only when the
        /// screen is initialized again, not on reload.
        /// </summary>
        protected abstract string FolderName { get; }

        /// <summary>
        /// Called again on every reload, and its result is walked once by Select to build the new
        /// collection.
        /// </summary>
        protected abstract Task<IEnumerable<HomeItemDTO>> GetItems();

        public SpecialFolderViewModelBase(INavigationService navigationService, IEventAggregator eventAggregator) :
            base(navigationService, eventAggregator)
        {

        }

        /// <summary>
        /// Null until the first GetItems call completes.
        /// </summary>
        private ObservableCollection<FolderItemViewModel> _items;
        public ObservableCollection<FolderItemViewModel> Items
        {
            get => _items;
            // Only the two load paths replace the collection; single rows leave it through the
            // delete callback, which removes them in place.
            private set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// When true, notes and cards open in the read-only detail screen, and sub-folders get the
        /// trash-flow flag.
        /// </summary>
        protected virtual bool ShouldItemsBeOpenedAsReadonly => false;

        /// <summary>
        /// Title is set only after the items arrive, so a slow GetItems leaves the title unset
        /// until then.
        /// </summary>
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            var list = await GetItems();

            Items = new ObservableCollection<FolderItemViewModel>(list.Select(itm => CreateViewModel(itm)));
            Title = FolderName;

            Watch(() => Items);
        }

        /// <summary>
        /// Reload rebuilds the rows but keeps the Title and the watch set up during initialization.
        /// </summary>
        protected override async Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            var list = await GetItems();
            Items = new ObservableCollection<FolderItemViewModel>(list.Select(itm => CreateViewModel(itm)));
        }

        /// <summary>
        /// Branch order matters for notes and cards: with ShouldItemsBeOpenedAsReadonly false they
        /// match the editable branches below. With it true they skip those and fall to the combined
        /// CardOrNote branch. For example, a Note then opens with the "CardOrNote" key and the note
        /// flag true, without SelectedFolderType.
        /// </summary>
        protected virtual async Task OnItemTappedCommand(FolderItemViewModel item)
        {
            // Sub-folders pass the read-only flag on to the next screen, so a read-only folder
            // stays read-only as the user goes deeper.
            if (item.HomeTypeDef == HomeItemType.FlashCardFolder)
            {
                // Flash card folders use their own screen's parameter key, not
                // SubFolderViewModel.ItemsParameter.
                var parameters = new NavigationParameters { { FlashcardFolderDetailViewModel.ItemParameterName, item.GetDto() }, { TrashViewModel.IsTrashFlowParmeter, ShouldItemsBeOpenedAsReadonly } };
                await NavigationService.NavigateAsync(nameof(FlashcardFolderDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.NoteFolder)
            {
                // Note and card folders both open SubFolderViewModel with the same parameters, and
                // only its contents differ.
                var parameters = new NavigationParameters { { SubFolderViewModel.ItemsParameter, item.GetDto() }, { TrashViewModel.IsTrashFlowParmeter, ShouldItemsBeOpenedAsReadonly } };
                await NavigationService.NavigateAsync(nameof(SubFolderViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.CardFolder)
            {
                var parameters = new NavigationParameters { { SubFolderViewModel.ItemsParameter, item.GetDto() }, { TrashViewModel.IsTrashFlowParmeter, ShouldItemsBeOpenedAsReadonly } };
                await NavigationService.NavigateAsync(nameof(SubFolderViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.Note && !ShouldItemsBeOpenedAsReadonly)
            {
                // SelectedFolderType passes the row's own kind, here Note, to the detail screen.
                var parameters = new NavigationParameters { { CardOrNoteDetailViewModel.CardOrNoteParameter, item.GetDto() }, { "SelectedFolderType", item.HomeTypeDef }, { CardOrNoteViewModelBase.IsNoteWorkflowParameter, true } };
                await NavigationService.NavigateAsync(nameof(CardOrNoteDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.Card && !ShouldItemsBeOpenedAsReadonly)
            {
                var parameters = new NavigationParameters { { CardOrNoteDetailViewModel.CardOrNoteParameter, item.GetDto() }, { "SelectedFolderType", item.HomeTypeDef }, { CardOrNoteViewModelBase.IsNoteWorkflowParameter, false } };
                await NavigationService.NavigateAsync(nameof(CardOrNoteDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.CardOrNote
                || item.HomeTypeDef == HomeItemType.Note
                || item.HomeTypeDef == HomeItemType.Card
                || item.HomeTypeDef == HomeItemType.NotePage
                || item.HomeTypeDef == HomeItemType.CardPage)
            {
                // The note flag is true only for Note and NotePage, so a CardPage or a plain
                // CardOrNote opens with it false.
                var parameters = new NavigationParameters { { "CardOrNote", item.GetDto() }, { CardOrNoteViewModelBase.IsNoteWorkflowParameter, item.HomeTypeDef == HomeItemType.Note || item.HomeTypeDef == HomeItemType.NotePage } };
                await NavigationService.NavigateAsync(nameof(CardOrNoteDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.FlashCardDeck)
            {
                var parameters = new NavigationParameters { { "Deck", item.GetDto() }, { "SelectedFolderType", item.HomeTypeDef } };
                await NavigationService.NavigateAsync(nameof(FlashcardDeckViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.FlashCard)
            {
                var parameters = new NavigationParameters { { "FlashCard", item.GetDto() } };
                await NavigationService.NavigateAsync(nameof(SingleFlashcardDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.Calendar)
            {
                // A calendar is fetched by id before navigation; if the lookup fails or returns
                // nothing, the tap is quietly ignored.
                var (result, calendar) = await CalendarPageService.GetItemById(item.HomeItemId);

                if (result != CalendarPageResult.Success || calendar == null)
                    return;

                var parameters = new NavigationParameters { { DairyDetailViewModel.DiaryPageParameter, calendar }, { "HomeItem", item.GetDto() } };
                await NavigationService.NavigateAsync(nameof(DairyDetailViewModel), parameters);
            }
        }

        /// <summary>
        /// Each row captures ContextActionHelper.DisplayItemOptions when it is built. The delete
        /// callback only takes the row out of Items and makes no service call.
        /// </summary>
        protected virtual FolderItemViewModel CreateViewModel(HomeItemDTO item)
        {
            return new FolderItemViewModel(item,
                itemTappedAction: OnItemTappedCommand,
                itemOptionsTappedAction: ContextActionHelper.DisplayItemOptions,
                deleteItemFromParent: (FolderItemViewModel itemViewModel) => Items.Remove(itemViewModel));
        }
    }
}
