namespace Meldaza
{
    /// <summary>
    /// A deck: its flash cards (front and back, revised state, menu), study session and quiz, and
    /// the actions on the cards selected.
    /// </summary>
    public partial class FlashcardDeckPage : ContentPageBase
    {
        public FlashcardDeckPage()
        {
            InitializeComponent();
        }
    }
}
