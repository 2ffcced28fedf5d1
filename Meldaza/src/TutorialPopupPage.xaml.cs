/*
 * Shows a tutorial popup and lets the caller await a bool answer. Show builds one PopupHelper,
 * hands it to both the view model and the page, pushes the page, then awaits the helper's
 * PopupClosesWithResult task.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Meldaza.ViewModels;
using System.Threading.Tasks;

namespace Meldaza
{
    public partial class TutorialPopupPage : PopupPage
    {
        private PopupHelper<bool> PopupHelper { get; }

        public TutorialPopupPage(TutorialPopupViewModel vm, PopupHelper<bool> helper)
        {
            InitializeComponent();
            BindingContext = vm;
            PopupHelper = helper;
        }

        public static async Task<bool> Show(IPopupNavigation navigation)
        {
            var helper = new PopupHelper<bool>(navigation);

            var vm = new TutorialPopupViewModel(helper);

            await navigation.PushAsync(new TutorialPopupPage(vm, helper), true);

            // Awaited only after the push, so the popup is on screen while this call waits.
            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Tells the shared helper the page left the screen, whatever path closed it.
            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // A back press reports false through the helper before base handling runs.
            PopupHelper.ClosePopup(false);

            return base.OnBackButtonPressed();
        }
    }
}
