/*
 * Code-behind for a XAML view based on AdaptableContentView, with its markup compiled at build
 * time.
 */
using System.Runtime.CompilerServices;
using UXDivers.Grial;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventAlertTemplate : AdaptableContentView
    {
        public EventAlertTemplate()
        {
            // Builds the elements declared in the XAML; fields named in the markup stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
