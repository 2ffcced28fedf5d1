/*
 * Shows a tutorial popup and lets the caller await a bool answer. Show builds one PopupHelper,
 * hands it to both the view model and the page, pushes the page, then awaits the helper's result.
 * The back button reports false, and disappearance is passed on to the helper.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Meldaza.ViewModels.GeneralPopups;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza.Views.GeneralPopups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialDirectSharingPopupPage : PopupPage
    {
        public TutorialDirectSharingPopupPage(TutorialDirectSharingPopupViewModel vm, PopupHelper<bool> helper)
        {
            InitializeComponent();

            BindingContext = vm;
            PopupHelper = helper;
        }

        private PopupHelper<bool> PopupHelper { get; }

        public static async Task<bool> Show(IPopupNavigation navigation)
        {
            var helper = new PopupHelper<bool>(navigation);

            var vm = new TutorialDirectSharingPopupViewModel(helper);
            await navigation.PushAsync(new TutorialDirectSharingPopupPage(vm, helper));

            // Completes with whatever result the helper receives, whether from the view model or
            // from the back button.
            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Back navigation counts as a false answer before the default handling runs.
            PopupHelper.ClosePopup(false);
            return base.OnBackButtonPressed();
        }

        private async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Only the carousel item at zero-based position 3 (the fourth) opens the video. Taps
            // on other items do nothing.
            if (this.carouselView.Position == 3)
            {
                await Launcher.OpenAsync("https://www.youtube.com/watch?v=Xz1DcUdVOIQ");
            }
        }
    }
}
