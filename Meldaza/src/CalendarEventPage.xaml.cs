/*
 * Builds a page whose content is loaded from its XAML markup when constructed.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    public partial class CalendarEventPage : ContentPageBase
    {
        public CalendarEventPage() => InitializeComponent();
    }
}
