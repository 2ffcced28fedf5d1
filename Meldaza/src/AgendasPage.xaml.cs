namespace Meldaza
{
    public partial class AgendasPage : ContentPageBase
    {
        /// <summary>
        /// Reached by the navigation key "AgendasViewModel", which binds AgendasViewModel.
        /// </summary>
        public AgendasPage()
        {
            InitializeComponent();
        }
    }
}
