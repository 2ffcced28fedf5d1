namespace Meldaza
{
    public partial class DairyDetailPage : ContentPageBase
    {
        /// <summary>
        /// Loads the layout declared in the page's XAML markup.
        /// </summary>
        public DairyDetailPage()
        {
            // Must run first, so the page's named elements exist before use.
            InitializeComponent();
        }
    }
}
