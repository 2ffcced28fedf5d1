/*
 * Shows the user's agendas as folder tiles. Both initialization and reload fetch every agenda from
 * the calendar page service. Each agenda is mapped to a HomeItemDTO of type AgendaViewShort and
 * wrapped in a FolderItemViewModel with tap, options and remove callbacks. Tapping a tile opens
 * DairyFolderViewModel with that tile's DTO. Long-press options go through a helper that holds one
 * AgendaShortContextActionMenu built as a non-subfolder menu.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Navigation;
using sync_shared.Services.OpenAPI.v1;

namespace Meldaza.ViewModels
{
    public class AgendasViewModel : ViewModelBase
    {
        private ObservableCollection<FolderItemViewModel> _items;

        public AgendasViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Passing false means tiles on this page never offer folder colour editing.
            ContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService,
                new AgendaShortContextActionMenu(PopupNavigationService, false));
        }

        public ObservableCollection<FolderItemViewModel> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        protected FolderItemContextActionHelper ContextActionHelper { get; }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            // The first load goes through the reload path, so both share one mapping.
            await OnReloadAsync(parameters, ReloadReason.Dirty);
        }

        protected override async Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            var agendas = await CalendarPageService.ListOfAgenda();
            
            // The setter receives a whole new collection, so bindings are notified through
            // SetProperty rather than by per-item changes.
            Items = new ObservableCollection<FolderItemViewModel>(agendas.Select(itm => CreateViewModel(CreateHomeItem(itm))));
        }
        
        private async Task OnItemTappedCommand(FolderItemViewModel item)
        {
            // The key must be DairyFolderViewModel.ItemParameter, because that page reads its
            // folder only from this key and loads nothing without it.
            var parameters = new NavigationParameters
            {
                { DairyFolderViewModel.ItemParameter, item.GetDto() }
            };

            await NavigationService.NavigateAsync(nameof(DairyFolderViewModel), parameters);
        }

        private FolderItemViewModel CreateViewModel(HomeItemDTO item)
        {
            return
                new FolderItemViewModel(item, OnItemTappedCommand, ContextActionHelper.DisplayItemOptions,
                    itemViewModel => { Items.Remove(itemViewModel); });
        }
        
        private HomeItemDTO CreateHomeItem(AgendaDTO agenda)
        {
            // The agenda id fills both HomeItemId and AgendaId. The AgendaViewShort type is one of
            // the types AgendaShortContextActionMenu declares, so that menu handles these tiles.
            return new HomeItemDTO
            {
                HomeItemId = agenda.Id,
                CreationDate = agenda.CreationDate,
                Title = agenda.Title,
                Count = agenda.PagesCount,
                LastUpdatedDate = agenda.LastUpdatedDate,
                HomeTypeDef = HomeItemType.AgendaViewShort,
                AgendaId = agenda.Id
            };
        }
    }
}
