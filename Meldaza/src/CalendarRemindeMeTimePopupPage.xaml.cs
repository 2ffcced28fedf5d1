/*
 * Shows a popup for picking a reminder time: Show creates one PopupHelper, hands it to both the
 * view model and the page, pushes the page, then awaits the helper's nullable int result.
 */
using Prism.Services;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Meldaza.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarRemindeMeTimePopupPage : PopupPage
	{
        PopupHelper<int?> PopupHelper { get; }
        public CalendarRemindeMeTimePopupPage (CalendarRemindeMeTimePopupViewModel vm, PopupHelper<int?> helper)
		{
            InitializeComponent ();
            BindingContext = vm;
            PopupHelper = helper;
        }

        public static async Task<int?> Show(int amount, IPopupNavigation navigation)
        {
            var helper = new PopupHelper<int?>(navigation);

            var vm = new CalendarRemindeMeTimePopupViewModel(helper);
            // The view model starts from the amount passed in by the caller.
            vm.Initialize(amount);

            await navigation.PushAsync(new CalendarRemindeMeTimePopupPage(vm, helper));

            // The wait begins only after PushAsync completes.
            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Reports the page's disappearance to the shared helper.
            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // A back press closes with null, so the caller receives null instead of a time.
            PopupHelper.ClosePopup(null);
            return base.OnBackButtonPressed();
        }
    }
}
