using Particle.Forms;
using UXDivers.Grial;
using Xamarin.Forms;

namespace Meldaza
{
    // The fields the page's code-built layout (InitializeComponent) assigns, and its constructor.
    public partial class FlashcardQuizResultPage
    {
        /// <summary>
        /// InitializeComponent assigns all of these, so each stays null until the constructor has
        /// run it.
        /// </summary>
        private Grid MainGrid;
        private ParticleView particleView;
        private CardView card;
        private Grid GridPercentageScoreTitle;
        private CircleProgressBar ProgressBar;
        private StackLayout ScoreStackLayout;
        private Label LabelPercentageScoreTitle;
        private Label LabelPercentageScore;

        public FlashcardQuizResultPage()
        {
            // Must stay first in the constructor.
            InitializeComponent();
        }
    }
}
