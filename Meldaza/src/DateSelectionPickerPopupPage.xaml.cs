/*
 * Shows a date-picking popup and hands the picked value back to an awaiting caller. Show creates
 * one helper that the view model and the page share, pushes the page, then awaits the helper's
 * result.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Meldaza.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateSelectionPickerPopupPage
    {
        public DateSelectionPickerPopupPage(DateSelectionPickerPopupViewModel vm,
            PopupHelper<DateTime?> helper)
        {
            InitializeComponent();
            BindingContext = vm;
            PopupHelper = helper;
        }

        private PopupHelper<DateTime?> PopupHelper { get; }

        public static async Task<DateTime?> Show(DateTime actualDate, IPopupNavigation navigation, bool shouldHaveDays = false, bool shouldHavePastDates = true)
        {
            var helper = new PopupHelper<DateTime?>(navigation);
            var vm = new DateSelectionPickerPopupViewModel(actualDate, helper, shouldHaveDays, shouldHavePastDates);
            // The push is awaited first, so the result is only awaited once the popup has been
            // pushed.
            await navigation.PushAsync(new DateSelectionPickerPopupPage(vm, helper), true);
            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Tells the shared helper whenever the popup leaves the screen, however it was closed.
            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // A back press gives the helper null as the popup's result before the base handling
            // runs.
            PopupHelper.ClosePopup(null);
            return base.OnBackButtonPressed();
        }
    }
}
