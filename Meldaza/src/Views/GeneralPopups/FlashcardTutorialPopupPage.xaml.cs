/*
 * Shows a flashcard tutorial popup and returns a bool when it closes. Show creates one
 * PopupHelper, gives it to both the view model and the page, pushes the page, then awaits the
 * helper's result.
 */
using System;
using System.Threading.Tasks;
using Meldaza.ViewModels.GeneralPopups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza.Views.GeneralPopups
{
    public partial class FlashcardTutorialPopupPage
    {
        public FlashcardTutorialPopupPage(FlashcardTutorialPopupViewModel vm, PopupHelper<bool> helper)
        {
            InitializeComponent();
            BindingContext = vm;
            PopupHelper = helper;
        }

        private PopupHelper<bool> PopupHelper { get; }
        public static async Task<bool> Show(IPopupNavigation navigation)
        {
            var helper = new PopupHelper<bool>(navigation);
            var viewModel = new FlashcardTutorialPopupViewModel(helper);

            // The push is awaited before the result is requested, so the popup is on screen first.
            await navigation.PushAsync(new FlashcardTutorialPopupPage(viewModel, helper), true);
            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Lets the helper know whenever the page leaves the screen.
            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Pressing back reports false before the default back handling runs.
            PopupHelper.ClosePopup(false);
            return base.OnBackButtonPressed();
        }
    }
}
