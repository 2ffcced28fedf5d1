/*
 * Shows modal alert and confirmation popups and hands the user's choice back to the caller as an
 * awaited result. Each static Show method creates one PopupHelper and passes that same instance to
 * a new AlertPopupViewModel and to the page. It then pushes the page onto the popup navigation
 * stack and awaits the helper. The page reports disappearance and back presses to that helper. The
 * ButtonsLayout property rearranges the ok and cancel buttons within a grid of two columns and two
 * rows.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Meldaza.Resx;
using Meldaza.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPopupPage
    {
        /// <summary>
        /// Any change of value runs the callback, which repositions the buttons; the default is the
        /// horizontal ok and cancel arrangement.
        /// </summary>
        public static readonly BindableProperty ButtonsLayoutProperty = BindableProperty.Create(
            "ButtonsLayout",
            typeof(OptionsLayout),
            typeof(AlertPopupPage),
            OptionsLayout.OkCancelHorizontal,
            BindingMode.OneWay,
            null,
            (b, o, n) => ((AlertPopupPage) b).OnButtonsLayoutChanged(), null, null, null);

        public AlertPopupPage(AlertPopupViewModel vm, PopupHelper<bool> helper)
        {
            InitializeComponent();
            BindingContext = vm;

            PopupHelper = helper;
            // Bindable property change callbacks are not raised for the default value, so the
            // layout is applied once here explicitly, after InitializeComponent has created
            // okButton and cancelButton.
            OnButtonsLayoutChanged();
        }
        
        PopupHelper<bool> PopupHelper { get; }
        
        /// <summary>
        /// Each case sets column, row and both spans for every visible button, so switching layouts
        /// leaves no stale span. For example, OkCancelHorizontal puts cancel in column 0 and ok in
        /// column 1, each spanning both rows, while OkCancelVertical puts ok in row 0 and cancel in
        /// row 1, each spanning both columns.
        /// </summary>
        private void OnButtonsLayoutChanged()
        {
            switch (ButtonsLayout)
            {
                case OptionsLayout.OkOnly:
                    // With cancel hidden, ok spans both columns and both rows and fills the whole
                    // grid.
                    cancelButton.IsVisible = false;
                    Grid.SetColumn(okButton, 0);
                    Grid.SetRow(okButton, 0);
                    Grid.SetColumnSpan(okButton, 2);
                    Grid.SetRowSpan(okButton, 2);
                    break;
                case OptionsLayout.OkCancelHorizontal:
                    cancelButton.IsVisible = true;
                    Grid.SetColumn(okButton, 1);
                    Grid.SetColumnSpan(okButton, 1);
                    Grid.SetRow(okButton, 0);
                    Grid.SetRowSpan(okButton, 2);
                    Grid.SetColumn(cancelButton, 0);
                    Grid.SetColumnSpan(cancelButton, 1);
                    Grid.SetRow(cancelButton, 0);
                    Grid.SetRowSpan(cancelButton, 2);
                    break;
                case OptionsLayout.OkCancelVertical:
                    cancelButton.IsVisible = true;
                    Grid.SetColumn(okButton, 0);
                    Grid.SetColumnSpan(okButton, 2);
                    Grid.SetRow(okButton, 0);
                    Grid.SetRowSpan(okButton, 1);
                    Grid.SetColumn(cancelButton, 0);
                    Grid.SetColumnSpan(cancelButton, 2);
                    Grid.SetRow(cancelButton, 1);
                    Grid.SetRowSpan(cancelButton, 1);
                    break;
            }
        }

        public OptionsLayout ButtonsLayout
        {
            get => (OptionsLayout)GetValue(ButtonsLayoutProperty);
            set => SetValue(ButtonsLayoutProperty, value);
        }

        public static async Task<bool> ShowConfirmation(IPopupNavigation navigation, string title, string message,
            string acceptButton, string cancelButton, string image = null, bool verticalLayout = false)
        {
            var helper = new PopupHelper<bool>(navigation);
            var vm = new AlertPopupViewModel(helper, title, message, acceptButton, cancelButton, image, verticalLayout);
            var alertPopupPage = new AlertPopupPage(vm, helper);
            // The push completes before the wait for the helper begins, so the returned task
            // finishes only once the helper's result task completes.
            await navigation.PushAsync(alertPopupPage);
            var value = await helper.PopupClosesWithResult();
            return value;
        }

        public static async Task<bool> ShowDeleteConfirmation(IPopupNavigation navigation, string message)
        {
            var helper = new PopupHelper<bool>(navigation);
            var vm = new AlertPopupViewModel(helper, true, AppResources.TrashPageConfirmTitle, message, AppResources.StringDelete, AppResources.StringCancel);
            var alertPopupPage = new AlertPopupPage(vm, helper);
            await navigation.PushAsync(alertPopupPage);
            var value = await helper.PopupClosesWithResult();
            return value;
        }
        public static async Task<bool> ShowAttachmentConfirmation(IPopupNavigation navigation, string message)
        {
            var helper = new PopupHelper<bool>(navigation);
            var vm = new AlertPopupViewModel(helper, true, AppResources.TrashPageConfirmTitle, message, AppResources.StringAccept, AppResources.StringCancel);
            var alertPopupPage = new AlertPopupPage(vm, helper);
            await navigation.PushAsync(alertPopupPage);
            var value = await helper.PopupClosesWithResult();
            return value;
        }
        
        public static async Task ShowAlert(IPopupNavigation navigation, string title, string message, string acceptButton, string image = null)
        {
            var helper = new PopupHelper<bool>(navigation);
            // No cancel text is passed, and unlike the confirmations this method discards any
            // result and only awaits the close.
            var alert = new AlertPopupViewModel(helper, title, message, acceptButton, null, image);
            var alertPopupPage = new AlertPopupPage(alert, helper);
            await navigation.PushAsync(alertPopupPage);
            await helper.PopupCloses();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forwards the page leaving the screen to the shared helper that the awaiting Show
            // method depends on.
            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // A back press counts as a refusal: the helper is given false before the base back
            // handling runs.
            PopupHelper.ClosePopup(false);
            return base.OnBackButtonPressed();
        }

        public enum OptionsLayout
        {
            OkOnly = 0,
            OkCancelHorizontal = 1,
            OkCancelVertical = 2,
            // The names the alert view model uses
            Single = OkOnly,
            Horizontal = OkCancelHorizontal,
            Vertical = OkCancelVertical
        }
    }
}
