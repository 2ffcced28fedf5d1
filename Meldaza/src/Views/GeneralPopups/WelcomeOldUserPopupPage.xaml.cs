/*
 * Shows a popup page and hands back a boolean once it closes. Show creates one PopupHelper, gives
 * it to both the view model and the page, pushes the page and then awaits the helper's result.
 * Pressing back reports false, and the page tells the helper whenever it disappears.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Meldaza.ViewModels.GeneralPopups;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza.Views.GeneralPopups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeOldUserPopupPage
    {
        private PopupHelper<bool> PopupHelper { get; }
        
        public WelcomeOldUserPopupPage(WelcomeOldUserPopupViewModel vm, PopupHelper<bool> helper)
        {
            InitializeComponent ();
            BindingContext = vm;
            PopupHelper = helper;
        }
        
        public static async Task<bool> Show(IPopupNavigation navigation)
        {
            var helper = new PopupHelper<bool>(navigation);
            var vm = new WelcomeOldUserPopupViewModel(helper);
            await navigation.PushAsync(new WelcomeOldUserPopupPage(vm, helper));
            // The push has already finished here, so this waits on the helper the page and view
            // model both report to.
            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Reports every disappearance to the helper, including ones that did not pass through
            // ClosePopup.
            PopupHelper.Disappearing();
        }
        
        protected override bool OnBackButtonPressed()
        {
            // Reports false before the base back handling runs.
            PopupHelper.ClosePopup(false);
            return base.OnBackButtonPressed();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Taps open the external link only at carousel position 4; at any other position they
            // do nothing.
            if (carouselView.Position == 4)
            {
                await Launcher.OpenAsync("https://www.youtube.com/watch?v=Xz1DcUdVOIQ");
            }
        }
    }
}
