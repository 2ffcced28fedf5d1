using Meldaza.Helpers;
using Meldaza.Resx;
using Prism.Events;
using Prism.Navigation;
using Syncfusion.SfCalendar.XForms;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// The date range picked for the search: the range chosen on the calendar goes back to the
    /// search page as From and To.
    /// </summary>
    public class DateSelectionViewModel : ViewModelBase
    {
        private DateTime _actualDate = DateTime.Today;
        private SelectionRange _selectedRange;

        public DateSelectionViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            ApplyDateCommand = new XCommand(OnApplyDateCommand);
            OpenYearPopupCommand = new XCommand(OnOpenYearPopupCommand);
            Title = AppResources.DateSelectionViewTitle;
        }

        public ICommand ApplyDateCommand { get; }
        public ICommand OpenYearPopupCommand { get; }

        public DateTime ActualDate
        {
            get => _actualDate;
            set => SetProperty(ref _actualDate, value);
        }

        public SelectionRange SelectedRange
        {
            get => _selectedRange;
            // Also raises HasSelectedRangeValue, which derives from it.
            set => SetProperty(ref _selectedRange, value, nameof(SelectedRange), nameof(HasSelectedRangeValue));
        }

        public bool HasSelectedRangeValue => SelectedRange?.StartDate != null;

        async Task OnApplyDateCommand()
        {
            // Nothing happens until a start date is picked.
            if (!HasSelectedRangeValue)
                return;

            // The offset comes from the date's Kind: local for local or unspecified dates, zero
            // for UTC.
            var from = new DateTimeOffset(SelectedRange.StartDate.Value);
            var parameters = new NavigationParameters
            {
                { SearchViewModel.FromParameter, from },
                { SearchViewModel.ToParameter, SelectedRange.EndDate.HasValue ? new DateTimeOffset(SelectedRange.EndDate.Value) : from },
            };
            await NavigationService.GoBackAsync(parameters);
        }

        async Task OnOpenYearPopupCommand()
        {
            var year = await YearPickerPopupPage.Show(ActualDate.Year, PopupNavigationService);

            if (year.HasValue)
                ActualDate = new DateTime(year.Value, ActualDate.Month, 1);
        }
    }
}
