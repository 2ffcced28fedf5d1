/*
 * Shows a tutorial popup and lets a caller await a bool from it. Show creates one PopupHelper and
 * gives it to both the view model and the page, pushes the page, then awaits the helper's result.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Meldaza.ViewModels.GeneralPopups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza.Views.GeneralPopups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialScanPopupPage
    {
        public TutorialScanPopupPage(TutorialScanPopupViewModel vm, PopupHelper<bool> helper)
        {
            InitializeComponent();
            BindingContext = vm;
            PopupHelper = helper;
        }

        PopupHelper<bool> PopupHelper { get; }

        public static async Task<bool> Show(IPopupNavigation navigation)
        {
            var helper = new PopupHelper<bool>(navigation);
            var vm = new TutorialScanPopupViewModel(helper);

            // The page is pushed before waiting on the helper, so it is on screen before the
            // result is awaited.
            await navigation.PushAsync(new TutorialScanPopupPage(vm, helper));

            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // A back press closes the popup with false before the base handling runs.
            PopupHelper.ClosePopup(false);
            return base.OnBackButtonPressed();
        }
    }
}
