namespace Meldaza
{
    /// <summary>
    /// A flash card folder: its deck first, then its sub folders; a tap opens one, the dots open
    /// its menu.
    /// </summary>
    public partial class FlashcardFolderDetailPage : ContentPageBase
    {
        public FlashcardFolderDetailPage()
        {
            InitializeComponent();
        }
    }
}
