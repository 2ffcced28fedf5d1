/*
 * Backs a popup that edits a duration in minutes as an hours and minutes pair and hands back the
 * total, or null on cancel. Initialize must run before OK, so that SelectedAmounts holds two
 * two-digit strings, which OK parses and recombines.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;

namespace Meldaza.ViewModels
{
    public class CalendarRemindeMeTimePopupViewModel
        : BlockingBase
    {
        #region CalendarRemindeMeAmountPopupViewModel

        private PopupHelper<int?> PopupHelper { get; }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        private ObservableCollection<object> _selectedAmounts;

        #endregion
        
        #region Ctor

        public CalendarRemindeMeTimePopupViewModel(PopupHelper<int?> helper)
        {
            PopupHelper = helper;
            OkCommand = new XCommand(OnOkCommand);
            CancelCommand = new XCommand(OnCancelCommand);
        }
        public void Initialize(int amount)
        {
            // 135 minutes gives "02" (135 / 60) and "15" (135 % 60). Hours are not capped at 23,
            // so 1500 gives "25" and "00".
            SelectedAmounts = new ObservableCollection<object>
            {
                (amount/60).ToString("D2"),
                (amount % 60).ToString("D2")
            };
        }
        #endregion
        public ObservableCollection<object> SelectedAmounts
        {
            get => _selectedAmounts;
            set => SetProperty(ref _selectedAmounts, value);
        }

        private async Task OnOkCommand()
        {
            // Index 0 must hold hours and index 1 minutes, and each entry's ToString must parse as
            // an integer, or Int32.Parse throws.
            int amountHours = Int32.Parse(SelectedAmounts[0].ToString());
            int amountMins = Int32.Parse(SelectedAmounts[1].ToString());
            
            // "02" and "15" give 2 * 60 + 15 = 135 minutes.
            int totalMins = amountHours * 60 + amountMins;
            await PopupHelper.ClosePopupAsync(totalMins);
        }

        private async Task OnCancelCommand()
        {
            await PopupHelper.ClosePopupAsync(null);
        }
    }
}
