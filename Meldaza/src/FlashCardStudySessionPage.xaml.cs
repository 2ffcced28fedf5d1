namespace Meldaza
{
    /// <summary>
    /// The study session's summary: the score of the session made, and a new session, the quiz,
    /// the number of cards a session, the progress chart and the reminder.
    /// </summary>
    public partial class FlashCardStudySessionPage : ContentPageBase
    {
        public FlashCardStudySessionPage()
        {
            InitializeComponent();
        }
    }
}
