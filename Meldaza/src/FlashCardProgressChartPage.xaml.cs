namespace Meldaza
{
    /// <summary>
    /// The deck's scores this week, last week and last month, with a new session or the quiz.
    /// </summary>
    public partial class FlashCardProgressChartPage : ContentPageBase
    {
        public FlashCardProgressChartPage()
        {
            InitializeComponent();
        }
    }
}
