using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using Prism.Events;
using Prism.Navigation;
using Meldaza.Resx;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// Recent notes and cards folder
    /// </summary>
    public class RecentFolderViewModel : SpecialFolderViewModelBase
    {
        /// <summary>
        /// Constructor of view model
        /// </summary>
        /// <param name="navigationService">Injected navigation service</param>
        /// <param name="eventAggregator">Injected event aggregator</param>
        public RecentFolderViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            // Delete actions on diary-page and memo items only remove the row from this list,
            // through OnDeleteItem.
            ContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService, 
                new NoteAndCardContextActionMenu(NavigationService, PopupNavigationService),
                new FlashCardContextActionMenu(PopupNavigationService),
                new FlashCardFolderShortContextActionMenu(PopupNavigationService, false),
                new DairyPageFolderContextActionMenu(OnDeleteItem, PopupNavigationService), 
                new FolderItemMemoContextActionMenu(OnDeleteItem, PopupNavigationService));
        }

        /// <summary>
        /// Folder name
        /// </summary>
        protected override string FolderName => AppResources.CategoryRecent;


        /// <summary>
        /// Context menu for items
        /// </summary>
        protected override FolderItemContextActionHelper ContextActionHelper { get; }

        /// <summary>
        /// Get recent items
        /// </summary>
        /// <returns>Items</returns>
        protected override async Task<IEnumerable<HomeItemDTO>> GetItems()
        {
            var list = await MainPageService.ListOfRecentHomeItems();

            // Newest first, ordered by CreationDate rather than by the time the item was last
            // used.
            var result = list.OrderByDescending(item => item.CreationDate)
                .ToList();

            return result;
        }

        /// <summary>
        /// Delete recent item
        /// </summary>
        /// <param name="item">Item to be deleted</param>
        /// <returns>Delete task</returns>
        private Task OnDeleteItem(FolderItemViewModel item)
        {
            // Only removes the row locally; nothing is deleted on the service.
            Items.Remove(item);

            return Task.CompletedTask;
        }
    }
}
