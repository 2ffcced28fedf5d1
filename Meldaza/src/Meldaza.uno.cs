/*
 * Shows a popup page for choosing a start and end time and returns that pair to an awaiting
 * caller; the page and its view model share a single PopupHelper, and Show waits on it for the
 * result.
 */
namespace Meldaza;

using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

    public partial class CalendarTimePickerPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public CalendarTimePickerPopupPage(ViewModels.CalendarTimePickerPopupViewModel vm, PopupHelper<(DateTime? start, DateTime? end)> helper)
        {
            InitializeComponent ();
            BindingContext = vm;

            PopupHelper = helper;
        }
        
        PopupHelper<(DateTime? start, DateTime? end)> PopupHelper { get; }

        /// <summary>
        /// The helper is created first so that the view model and the page receive the same
        /// instance, and the view model gets its range before the page is pushed.
        /// </summary>
        public static async Task<(DateTime? start, DateTime? end)> Show(DateTime from, DateTime to, bool eventIsSmartMargin, IPopupNavigation navigation)
        {
            var helper = new PopupHelper<(DateTime? start, DateTime? end)>(navigation);
            var viewModel = new ViewModels.CalendarTimePickerPopupViewModel(eventIsSmartMargin, helper);
            viewModel.Initialize(from, to);
            await navigation.PushAsync(new CalendarTimePickerPopupPage(viewModel, helper), true);
            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Backing out closes the popup with (null, null), so Show's caller receives no start
            // and no end time.
            PopupHelper.ClosePopup((null, null));
            return base.OnBackButtonPressed();
        }
    }
