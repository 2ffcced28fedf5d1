/*
 * Builds the login page from its compiled XAML, hiding the separator and social-button grids on
 * iOS; appearing only runs the base behaviour.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPageBase
    {
        public LoginPage()
        {
            // Must run first, since it creates the named grids used below.
            InitializeComponent();

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // We don't show these on iOS.
                separatorGrid.IsVisible = false;
                socialButtonsGrid.IsVisible = false;
            }
        }

        protected override void OnAppearingInternal()
        {
            base.OnAppearingInternal();
        }
    }
}
