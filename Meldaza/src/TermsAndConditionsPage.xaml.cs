/*
 * Builds the XAML page and fades its root to full opacity whenever the web view raises a change of
 * its Loaded property.
 */
using Xamarin.Forms;

namespace Meldaza
{
	public partial class TermsAndConditionsPage : ContentPageBase {
        public TermsAndConditionsPage()
        {
            InitializeComponent();
        }

        private void webView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Only the property name is checked, so any change to Loaded triggers the fade, not
            // just a true value.
            if (e.PropertyName == nameof(CustomWebView.Loaded)) {
                // FadeTo animates opacity to 1 over 250 milliseconds.
                root.FadeTo(1, 250);
            }
        }
	}
}
