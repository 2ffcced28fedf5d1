/*
 * Backs a year-picker popup whose Year starts at the given value, possibly null, and is bound for
 * editing. YearSelectedCommand closes the popup with the current Year, and CancelCommand closes it
 * with null.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;

namespace Meldaza.ViewModels
{
    public class YearPickerPopupViewModel
        : BlockingBase
    {

        private int? _year;

        public YearPickerPopupViewModel(int? year, PopupHelper<int?> helper)
        {
            Year = year;
            PopupHelper = helper;
            YearSelectedCommand = new XCommand(OnYearSelectedCommand);
            CancelCommand = new XCommand(OnCancelCommand);

        }

        public int? Year
        {
            get => _year;
            set => SetProperty(ref _year, value);
        }

        private PopupHelper<int?> PopupHelper { get; }

        public ICommand YearSelectedCommand { get; }

        public ICommand CancelCommand { get; }

        private async Task OnYearSelectedCommand()
        {
            // Year is returned as it stands, so a null Year reaches the caller the same way as a
            // cancel.
            await PopupHelper.ClosePopupAsync(Year);
        }

        private async Task OnCancelCommand()
        {
            await PopupHelper.ClosePopupAsync(null);
        }

    }
}
