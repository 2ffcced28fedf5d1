/*
 * Hosts a Xamarin.Forms page built from XAML, wiring carousel scroll and position-change events to
 * handlers that take no action.
 */
using Xamarin.Forms;

namespace Meldaza
{
    public partial class SingleFlashcardDetailSearchPage : ContentPageBase
    {
        public SingleFlashcardDetailSearchPage()
        {
            // Creates the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }

        void flashCardDetailCarouselView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
        }
        void flashCardDetailCarouselView_PositionChanged(object sender, PositionChangedEventArgs e)
        {
        }
    }
}
