/*
 * Backs a Xamarin.Forms ContentView whose layout comes from its XAML, compiled at build time.
 */
using Meldaza.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemosListItemTemplate : ContentView
    {
        public MemosListItemTemplate()
        {
            // Builds the view's children from that XAML.
            InitializeComponent();
        }
    }
}
