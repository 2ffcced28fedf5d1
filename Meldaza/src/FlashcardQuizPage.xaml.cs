namespace Meldaza
{
    /// <summary>
    /// One pass over the deck's cards (study session or quiz): the card shown, turned over by a
    /// tap, and the wrong and right answers.
    /// </summary>
    public partial class FlashcardQuizPage : ContentPageBase
    {
        public FlashcardQuizPage()
        {
            InitializeComponent();
        }
    }
}
