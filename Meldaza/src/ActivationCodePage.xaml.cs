using System;
using Meldaza.DataObjects;
using Meldaza.Views.Components;

namespace Meldaza
{
    public partial class ActivationCodePage : ContentPageBase
    {
#if ACTIVATION_CODE_PAGE_XAML // the constructor stands in ActivationCodePage.2, which builds the page in code
        public ActivationCodePage()
        {
            InitializeComponent();
        }
#endif

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Focusing the entry opens the keyboard.
            Entry.Focus();
        }

        private void Entry_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Text may be null before any input; unfocusing at exactly six characters closes the
            // keyboard.
            if (Entry.Text != null && Entry.Text.Length == 6)
            {
                Entry.Unfocus();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Prevent them from navigating back.
            return true;
        }
    }
}
