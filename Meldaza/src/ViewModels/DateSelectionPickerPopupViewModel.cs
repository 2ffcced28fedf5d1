using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;
using Meldaza.Models;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// The date picker popup: a day and year (from StartDate on) or a month and year. OK closes it
    /// with the date chosen (the first of the month in month mode), cancel with null.
    /// </summary>
    public class DateSelectionPickerPopupViewModel : BlockingBase
    {
        private ObservableCollection<object> _selectedDate;

        public DateSelectionPickerPopupViewModel(DateTime actualDate, PopupHelper<DateTime?> helper, bool shouldHaveDays = false, bool shouldHavePastDates = true)
        {
            PopupHelper = helper;
            ShouldHaveDays = shouldHaveDays;
            ShouldHavePastDates = shouldHavePastDates;
            // Without past dates the picker starts today, otherwise on the first of January of the
            // given year.
            StartDate = shouldHavePastDates ? new DateTime(actualDate.Year, 1, 1) : DateTime.Today;
            // Two columns: index 0 holds the day or the month abbreviation, index 1 the year as
            // text. OK reads them back by these positions and types.
            SelectedDate = new ObservableCollection<object>
            {
                shouldHaveDays ? new PickerDisplayDate(null, actualDate.Date) : (object)CustomDatePicker.GetMonthAbbr(actualDate.Month),
                actualDate.Year.ToString()
            };
            OkButtonCommand = new XCommand(OnOkButtonCommand);
            CancelButtonCommand = new XCommand(() => PopupHelper.ClosePopupAsync(null));
        }

        private PopupHelper<DateTime?> PopupHelper { get; }

        public ICommand OkButtonCommand { get; }

        public ICommand CancelButtonCommand { get; }

        public bool ShouldHaveDays { get; }

        public bool ShouldHavePastDates { get; }

        public DateTime StartDate { get; }

        public ObservableCollection<object> SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }

        private Task OnOkButtonCommand()
        {
            var year = int.Parse((string)SelectedDate[1]);
            DateTime date;
            if (ShouldHaveDays)
            {
                var day = ((PickerDisplayDate)SelectedDate[0]).Date;
                // Clamps the day to the chosen month's length in the chosen year: 29 February
                // picked with year 2023 becomes 28 February.
                date = new DateTime(year, day.Month, Math.Min(day.Day, DateTime.DaysInMonth(year, day.Month)));
            }
            else
            {
                // Month mode always gives the first of the month.
                date = new DateTime(year, CustomDatePicker.GetMonthNumber((string)SelectedDate[0]), 1);
            }

            return PopupHelper.ClosePopupAsync(date);
        }
    }
}
