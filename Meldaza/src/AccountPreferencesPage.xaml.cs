/*
 * Defines a partial page class whose constructor only loads its layout, which is declared in XAML.
 */
using Prism;
using Meldaza.Common.Helpers;
using Meldaza.Common.Models.RestModels;
using Meldaza.ViewModels.User;
using UXDivers.Grial;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Meldaza
{
    public partial class AccountPreferencesPage : ContentPageBase
    {
        public AccountPreferencesPage()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
