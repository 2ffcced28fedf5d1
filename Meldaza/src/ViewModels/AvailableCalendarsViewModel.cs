using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;
using Prism.Navigation;
using sync_shared.Services.OpenAPI.v1;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// The agendas the calendar can show, opened from its agenda picker: tapping one goes back with
    /// it under "Agenda", and the calendar makes it the active agenda.
    /// </summary>
    public class AvailableCalendarsViewModel : ViewModelBase
    {
        public const string AgendaParameter = "Agenda";

        private ObservableCollection<AgendaDTO> _items;

        public AvailableCalendarsViewModel(INavigationService navigationService) : base(navigationService)
        {
            AgendaTappedCommand = new XCommand<AgendaDTO>(OnAgendaTappedCommand);
        }

        public ICommand AgendaTappedCommand { get; }

        public ObservableCollection<AgendaDTO> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            Items = new ObservableCollection<AgendaDTO>(await CalendarPageService.ListOfAgenda());
        }

        private async Task OnAgendaTappedCommand(AgendaDTO agenda)
        {
            await NavigationService.GoBackAsync(new NavigationParameters { { AgendaParameter, agenda } });
        }
    }
}
