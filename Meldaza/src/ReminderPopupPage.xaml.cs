/*
 * Shows a date-picker popup and returns the picked DateTime? to an awaiting caller. One
 * PopupHelper is shared by the view model, the page's disappearing hook and the back button, so
 * each of them reports to the same pending result.
 */
using System;
using System.Threading.Tasks;
using Meldaza.ViewModels;
using Syncfusion.SfPicker.XForms;
using Xamarin.Forms;

namespace Meldaza
{
    public partial class ReminderPopupPage
    {
        private PopupHelper<DateTime?> PopupHelper { get; }

        public ReminderPopupPage(ReminderPopupViewModel vm, PopupHelper<DateTime?> helper)
        {
            InitializeComponent();

            BindingContext = vm;

            PopupHelper = helper;
        }

        public static async Task<DateTime?> Show(IPopupNavigation popupNavigation, DateTime? initialDate = null)
        {
            var helper = new PopupHelper<DateTime?>(popupNavigation);

            // With no initial date, the picker starts at the current time.
            var vm = new ReminderPopupViewModel(initialDate ?? DateTime.Now, helper);
       
            await popupNavigation.PushAsync(new ReminderPopupPage(vm, helper), true);

            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // A back press hands null to the helper as the popup's result.
            PopupHelper.ClosePopup(null);

            return base.OnBackButtonPressed();
        }

        private void Date_OnColumnLoaded(object sender, ColumnLoadedEventArgs e)
        {
            var width = (int)Application.Current.MainPage.Width;

            // Column 0 gets half the page width and each other column a quarter, with integer
            // division, so a width of 402 gives 201 and 100.
            e.ColumnWidth = e.Column == 0 ? width / 2 : width / 4;
        }
    }
}
