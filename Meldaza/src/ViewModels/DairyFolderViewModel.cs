/*
 * Shows the contents of one diary folder as tiles. The folder is received as a HomeItemDTO under
 * "Items" and stored in _item. Initialization sets the title from the folder, loads its children
 * through MainPageService and then starts watching scanned pages of the agenda store and diary
 * directory types. Every reload reuses the stored folder. Synchronization refreshes the digital
 * diary directory view. Tapping a tile opens DairyDetailViewModel with that tile as the current
 * month item.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Events;
using Prism.Navigation;

namespace Meldaza.ViewModels
{
    public class DairyFolderViewModel : ViewModelBase
    {
        private ObservableCollection<FolderItemViewModel> _items;
        private HomeItemDTO _item;

        public DairyFolderViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            // DiaryFolderContextActionMenu declares only the DirectoryDiary type and disables
            // colour editing.
            ContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService, new DiaryFolderContextActionMenu(PopupNavigationService, NavigationService));
        }

        /// <summary>
        /// AgendasViewModel sends the tapped agenda tile under this key.
        /// </summary>
        public const string ItemParameter = "Items";
        
        protected FolderItemContextActionHelper ContextActionHelper { get; }
        
        public ObservableCollection<FolderItemViewModel> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            // Without the key, _item stays unset, so nothing is loaded or watched and the title is
            // not changed.
            if (parameters.ContainsKey(ItemParameter))
            {
                _item = parameters.GetValue<HomeItemDTO>(ItemParameter);

                Title = _item.Title;

                // _item must be stored before this call because OnReloadAsync reads it.
                await OnReloadAsync(parameters, ReloadReason.Dirty);

                WatchScannedPages(HomeItemType.AgendaViewStore, HomeItemType.DirectoryDiary);
            }
        }
        
        protected override bool SynchronizationRequired => true;
        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            return SynchronisationService.SynchronisationViewAsync(SynchroViewType.DirectoryDigitalDairy, cancellationToken);
        }

        protected override async Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            // The parameters are ignored here, so every reload lists the folder received at
            // initialization.
            var folders = await MainPageService.ListOfHomeItemsInFolder(_item);
            
            Items = new ObservableCollection<FolderItemViewModel>(folders.Select(itm => CreateViewModel(itm)));
        }
        
        private async Task OnItemTappedCommand(FolderItemViewModel item)
        {
            // The tile is sent as DairyDetailViewModel.CurrentItemParameter, so the detail page
            // loads and syncs by the tile's AgendaId and AgendaMonth.
            var parameters = new NavigationParameters
            {
                { DairyDetailViewModel.CurrentItemParameter, item.GetDto() }
            };

            await NavigationService.NavigateAsync(nameof(DairyDetailViewModel), parameters);
        }

        private FolderItemViewModel CreateViewModel(HomeItemDTO item)
        {
            return
                new FolderItemViewModel(item, OnItemTappedCommand, ContextActionHelper.DisplayItemOptions,
                    itemViewModel => { Items.Remove(itemViewModel); });
        }
    }
}
