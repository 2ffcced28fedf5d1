/*
 * Backs a date-picker popup that hands back a chosen DateTime, or null on cancel, through the
 * PopupHelper given to the constructor. SelectedDate is the value that Save returns, and
 * ActualDate is the date being browsed. Both start at the constructor's date. YearSelectionCommand
 * toggles year mode. Setting Year moves both dates into that year and clamps the day to the
 * month's length. Cancel first leaves year mode, and it only closes the popup when no year is
 * being picked.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;

namespace Meldaza.ViewModels
{
    public class CalendarDatePickerPopupViewModel
        : BlockingBase
    {
        private DateTime _selectedDate;
        private DateTime _actualDate;
        private int _year;
        private bool _isPickingYear;

        #region Ctor

        public CalendarDatePickerPopupViewModel(DateTime dateTime, PopupHelper<DateTime?> helper)
        {
            SelectedDate = dateTime;
            PopupHelper = helper;
            SaveCommand = new XCommand(OnSaveCommand);
            CancelCommand = new XCommand(OnCancelCommand);
            YearSelectionCommand = new XCommand(OnYearSelectionCommand);
            YearSelectedCommand = new XCommand<int>(OnYearSelectedCommand);
            // ActualDate starts equal to the incoming date, so the browsed month matches the
            // selected one.
            ActualDate = SelectedDate;
        }

        #endregion

        #region Properties

        private PopupHelper<DateTime?> PopupHelper { get; }
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand YearSelectionCommand { get; }
        public ICommand YearSelectedCommand { get; }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }

        public DateTime ActualDate
        {
            get => _actualDate;
            set => SetProperty(ref _actualDate, value);
        }

        public int Year
        {
            get => _year;
            set
            {
                // SetProperty reports a change only for a new value, so assigning the current year
                // leaves both dates untouched.
                if (SetProperty(ref _year, value))
                {
                    // Clamping keeps the date valid when the month is shorter in the new year: 29
                    // Feb 2024 with Year 2023 becomes 28 Feb 2023, because DaysInMonth(2023, 2) is
                    // 28.
                    var date = new DateTime(Year, ActualDate.Month, Math.Min(ActualDate.Day, DateTime.DaysInMonth(Year, ActualDate.Month)));
                    ActualDate = date;
                    SelectedDate = date;
                }
            }
        }

        public bool IsPickingYear
        {
            get => _isPickingYear;
            set => SetProperty(ref _isPickingYear, value);
        }

        #endregion

        #region Methods

        private async Task OnCancelCommand()
        {
            if (IsPickingYear)
            {
                IsPickingYear = false;
                return;
            }
            // Null tells the awaiting caller that nothing was chosen.
            await PopupHelper.ClosePopupAsync(null);
        }

        private async Task OnSaveCommand()
        {
            await PopupHelper.ClosePopupAsync(SelectedDate);
        }

        private void OnYearSelectionCommand()
        {
            IsPickingYear = !IsPickingYear;
            // _year starts at 0, so the first call differs from ActualDate.Year and the Year
            // setter rebuilds both dates from ActualDate. This also copies ActualDate's month and
            // day into SelectedDate.
            Year = ActualDate.Year;
        }

        private void OnYearSelectedCommand(int year)
        {
            // Only ActualDate moves to the picked year, using the same day clamping as the Year
            // setter. SelectedDate and Year keep their values.
            ActualDate = new DateTime(year, ActualDate.Month, Math.Min(ActualDate.Day, DateTime.DaysInMonth(year, ActualDate.Month)));
            IsPickingYear = !IsPickingYear;
        }

        #endregion
    }
}
