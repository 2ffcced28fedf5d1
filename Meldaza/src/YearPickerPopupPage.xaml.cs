/*
 * Shows a year-picker popup and returns the chosen year asynchronously. Show creates one
 * PopupHelper, gives it to both the view model and the page, pushes the page, then awaits the
 * helper for the result. The page notifies that same helper when it disappears or the back button
 * is pressed.
 */
using System;
using System.Threading.Tasks;

using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Meldaza.ViewModels;

using Xamarin.Forms;

namespace Meldaza
{
    public partial class YearPickerPopupPage : PopupPage
    {
        PopupHelper<int?> _helper;
        public YearPickerPopupPage(YearPickerPopupViewModel vm, PopupHelper<int?> helper)
        {
            InitializeComponent();
            BindingContext = vm;
            _helper = helper;
        }

        public static async Task<int?> Show(int? year, IPopupNavigation navigation)
        {
            var helper = new PopupHelper<int?>(navigation);
            var viewmodel = new YearPickerPopupViewModel(year, helper);
            await navigation.PushAsync(new YearPickerPopupPage(viewmodel, helper), true);
            // The push is awaited first, so this waits on the helper only once the popup is on the
            // stack.
            return await helper.PopupClosesWithResult();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            YearSelector.ScrollToSelected();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _helper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Null goes to the helper before the default back handling runs.
            _helper.ClosePopup(null);
            return base.OnBackButtonPressed();
        }
    }
}
