/*
 * Shows a time-picker popup and hands the chosen time back to the caller. Show creates one
 * PopupHelper, gives it to both the view model and the page, pushes the page, then awaits the
 * helper for the result. The page reports its disappearance and back-button presses to that same
 * helper.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Meldaza.ViewModels;
using Xamarin.Forms.Xaml;

// ReSharper disable once CheckNamespace
namespace Meldaza
{
    // [XamlFilePath("Views/User/Popups/TimePickerPopupPage.xaml")]: XamlG generates it from TimePickerPopupPage.xaml
    public partial class TimePickerPopupPage : PopupPage
    {
        public TimePickerPopupPage(TimePickerPopupViewModel vm, PopupHelper<TimeSpan?> helper)
        {
            this.InitializeComponent();
            this.BindingContext = vm;
            this.PopupHelper = helper;
        }

        PopupHelper<TimeSpan?> PopupHelper { get; }

        public static async Task<TimeSpan?> Show(TimeSpan time, IPopupNavigation navigation)
        {
            // The view model and the page must share this one helper instance, so both report to
            // the object awaited below.
            var helper = new PopupHelper<TimeSpan?>(navigation);
            var vm = new TimePickerPopupViewModel(helper);
            vm.Initialize(time);

            await navigation.PushAsync(new TimePickerPopupPage(vm, helper), true);

            // The popup is pushed first, so the result is awaited only once the page is shown.
            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // A back press passes null as the result before the base handling runs.
            this.PopupHelper.ClosePopup(null);
            return base.OnBackButtonPressed();
        }
    }
}
