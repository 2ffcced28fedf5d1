/*
 * Lists the children of one folder item passed in through navigation, and opens diary folders when
 * they are tapped. OnInitializeAsync reads the HomeItemDTO stored under the "Items" key, uses its
 * title, and loads its children through OnReloadAsync. Later reloads reuse the stored item. Each
 * child wrapper gets tap, options-menu and local-removal callbacks.
 */
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Navigation;
using Prism.Services;
using Meldaza.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    public class SubFolderViewModel : ViewModelBase
    {
        /// <summary>
        /// The base receives null in place of an event aggregator.
        /// </summary>
        public SubFolderViewModel(INavigationService navigationService) :
            base(navigationService, null)
        {
            ContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService, new ContextActionMenu<FolderItemViewModel>[]
            {
                new FlashCardFolderShortContextActionMenu(PopupNavigationService,true),
                new NoteAndCardFolderContextActionMenu(PopupNavigationService,NavigationService,true)
            });
        }

        private ObservableCollection<FolderItemViewModel> _items;
        public ObservableCollection<FolderItemViewModel> Items
        {
            get => _items;
            // The constant ItemsParameter is used as the notified property name. It only works
            // because its value equals the property name "Items", so changing the constant would
            // change the name reported to bindings.
            private set => SetProperty(ref _items, value, ItemsParameter);
        }

        protected FolderItemContextActionHelper ContextActionHelper { get; }

        public const string ItemsParameter = "Items";

        /// <summary>
        /// Set only when the navigation parameters contain "Items". If they don't, initialization
        /// loads nothing, and a later reload would pass null to ListOfHomeItemsInFolder.
        /// </summary>
        HomeItemDTO _item;
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(ItemsParameter))
            {
                _item = parameters.GetValue<HomeItemDTO>(ItemsParameter);
                Title = _item.Title;
                // Initial loading reuses the reload path with reason Dirty, so both share one
                // query and wrapping step.
                await OnReloadAsync(parameters, ReloadReason.Dirty);
            }
        }

        protected override async Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            var list = await MainPageService.ListOfHomeItemsInFolder(_item);
            Items = new ObservableCollection<FolderItemViewModel>(list.Select(itm => CreateViewModel(itm)));
        }

        private async Task OnItemTappedCommand(FolderItemViewModel item)
        {
            // Only diary folders navigate; taps on any other child type are ignored. The child's
            // DTO is passed on under the same "Items" key.
            if (item.HomeTypeDef == HomeItemType.DairyFolder)
            {
                var parameters = new NavigationParameters { { ItemsParameter, item.GetDto() } };
                await NavigationService.NavigateAsync(nameof(DairyFolderViewModel), parameters);
            }
        }

        private FolderItemViewModel CreateViewModel(HomeItemDTO item)
        {
            return new FolderItemViewModel(item,
                itemTappedAction: OnItemTappedCommand,
                itemOptionsTappedAction: ContextActionHelper.DisplayItemOptions,
                deleteItemFromParent: (FolderItemViewModel itemViewModel) => Items.Remove(itemViewModel));
        }
    }
}
