namespace Meldaza
{
    public partial class DairyFolderPage : ContentPageBase
    {
        /// <summary>
        /// Loads the layout declared in the page's XAML markup.
        /// </summary>
        public DairyFolderPage()
        {
            // Must run first, so the page's named elements exist before use.
            InitializeComponent();
        }
    }
}
