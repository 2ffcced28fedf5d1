/*
 * Shows the home items that sit in no folder as a special folder, with multi-selection limited to
 * items of one type. GetItems fetches the list from MainPageService. CreateViewModel wraps each
 * item with callbacks for tapping, opening options, removing itself from Items, and taking part in
 * selection. A folder change reported to the watcher triggers a full reload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.ViewModels.Home;
using Meldaza.Views.Popups;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.ViewModels
{
    public partial class UnfiledFolderViewModel : SpecialFolderViewModelBase
    {
        public UnfiledFolderViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            MoveItemsCommand = new XCommand(OnMoveItemHandler);
            CancelMoveItemsCommand = new XCommand(OnCancelMoveItemHandler);

            // The first callback runs after each selection change so SomethingSelected is re-read.
            // The second decides whether an item may join the current selection.
            MultiSelectionDelegate = new MultiSelectionDelegate<FolderItemViewModel>(
                () => RaisePropertyChanged(nameof(SomethingSelected)),
                CheckIfMatchSelectionType);

            // The context menu receives the same selection delegate as the items, so both work on
            // one selection state.
            ContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService, new UnfiledContextActionMenu(MultiSelectionDelegate, PopupNavigationService));

            // Any folder change reloads the list with empty parameters and the Watcher reason.
            Watch(ModelChangeType.FolderChanged, (_, _) => OnReloadAsync(new NavigationParameters(), ReloadReason.Watcher).DoAwait());
        }

        #region Parameters

        #endregion

        #region Properties

        public ICommand MoveItemsCommand { get; }
        public ICommand CancelMoveItemsCommand { get; }
        public MultiSelectionDelegate<FolderItemViewModel> MultiSelectionDelegate { get; }
        /// <summary>
        /// False when Items is null or when no item is selected.
        /// </summary>
        public bool SomethingSelected => Items?.Any(n => n.IsSelected) ?? false;

        protected override FolderItemContextActionHelper ContextActionHelper { get; }

        #endregion

        #region SpecialFolderViewModelBase

        protected override string FolderName => AppResources.CategoryUnfiled;

        protected override Task<IEnumerable<HomeItemDTO>> GetItems() => MainPageService.ListOfUnfilledHomeItems();

        protected override FolderItemViewModel CreateViewModel(HomeItemDTO item)
        {
            // The removal callback deletes the wrapper from Items directly, so the list changes
            // without a reload.
            return new FolderItemViewModel(item,
                itemViewModel => OnItemTappedCommand(itemViewModel),
                itemViewModel => ContextActionHelper.DisplayItemOptions(itemViewModel),
                itemViewModel => Items.Remove(itemViewModel),
                MultiSelectionDelegate);
        }

        #endregion

        #region Actions        

        /// <summary>
        /// Compares only with the first selected item, which is enough while every selected item
        /// already shares one type. Example: if a deck is selected, an item of another HomeTypeDef
        /// is refused. When nothing is selected, any item is accepted.
        /// </summary>
        private bool CheckIfMatchSelectionType(FolderItemViewModel item)
        {
            var selectedItem = Items.FirstOrDefault(i => i.IsSelected);
            return selectedItem == null || selectedItem.HomeTypeDef == item.HomeTypeDef;
        }

        /// <summary>
        /// Opens the new-deck popup in the folder's colour when items is null or contains no deck.
        /// It returns true in every case.
        /// </summary>
        private async Task<bool> CheckNewDeckCreation(HomeItemDTO folder, IEnumerable<HomeItemDTO> items)
        {
            if (items == null || items.All(item => item.HomeTypeDef != HomeItemType.Deck))
            {
                await NewDeckPopupPage.Show(folder.ColorValue, PopupNavigationService);
            }

            return true;
        }

        private void OnCancelMoveItemHandler() => DismissMultiselectionMode();

        /// <summary>
        /// Each item is deselected before selection mode is turned off, so no item keeps its
        /// selected state after leaving the mode.
        /// </summary>
        private void DismissMultiselectionMode()
        {
            foreach (var item in Items)
            {
                item.IsSelected = false;
            }

            MultiSelectionDelegate.IsSelectionActive = false;
        }

        #endregion
    }
}
