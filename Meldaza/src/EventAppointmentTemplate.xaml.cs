/*
 * Adaptable content view whose layout comes entirely from its paired XAML markup.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    public partial class EventAppointmentTemplate : AdaptableContentView
    {
		public EventAppointmentTemplate()
        {
            // Builds the markup-defined children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
