/*
 * Code-behind for a XAML page derived from ContentPageBase, with XAML compiled at build time.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPageBase
    {
        public MainPage()
        {
            // Builds the elements declared in XAML before the page is used.
            InitializeComponent();
        }
    }
}
