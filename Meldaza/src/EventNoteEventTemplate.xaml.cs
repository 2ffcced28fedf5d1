/*
 * A Grial adaptable content view whose layout is defined in compiled XAML.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventNoteEventTemplate : AdaptableContentView
    {
        public EventNoteEventTemplate()
        {
            // Builds the XAML-declared elements; they are unset until this runs.
            InitializeComponent();
        }
    }
}
