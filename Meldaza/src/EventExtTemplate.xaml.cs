/*
 * Code-behind for a XAML content view whose constructor only loads the declared markup.
 */
using Xamarin.Forms;
using UXDivers.Grial;

namespace Meldaza
{
    public partial class EventExtTemplate : AdaptableContentView
    {
        public EventExtTemplate()
        {
            InitializeComponent();
        }

    }
}
