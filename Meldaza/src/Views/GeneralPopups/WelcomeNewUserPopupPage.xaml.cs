/*
 * Shows a welcome popup and lets the caller await a bool result. Show builds one PopupHelper,
 * shares it with the view model and the page, pushes the page, then awaits the helper's result.
 * The back button and page disappearance both report to that helper.
 */
using Meldaza.ViewModels.GeneralPopups;
using Rg.Plugins.Popup.Contracts;
using Meldaza.Views.Settings;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza.Views.GeneralPopups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeNewUserPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public WelcomeNewUserPopupPage(WelcomeNewUserPopupViewModel vm, PopupHelper<bool> helper)
        {
            InitializeComponent();
            BindingContext = vm;
            PopupHelper = helper;
        }

        PopupHelper<bool> PopupHelper { get; }

        /// <summary>
        /// Completes only once the shared helper yields a result, so view model and page must get
        /// this same helper instance.
        /// </summary>
        public static async Task<bool> Show(IPopupNavigation navigation)
        {
            var popupHelper = new PopupHelper<bool>(navigation);
            var vm = new WelcomeNewUserPopupViewModel(popupHelper);
            await navigation.PushAsync(new WelcomeNewUserPopupPage(vm, popupHelper), true);
            return await popupHelper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Back button resolves the result as false before base handling runs.
            PopupHelper.ClosePopup(false);
            return base.OnBackButtonPressed();
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Taps do nothing unless the carousel is at position 4; then the system launcher opens
            // an external address.
            if (carouselView.Position == 4) await Xamarin.Essentials.Launcher.OpenAsync("https://www.youtube.com/watch?v=Xz1DcUdVOIQ");
        }
    }
}
