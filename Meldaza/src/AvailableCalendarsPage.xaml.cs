namespace Meldaza
{
    public partial class AvailableCalendarsPage : ContentPageBase
    {
        /// <summary>
        /// Reached by the navigation key "AvailableCalendarsViewModel", which binds that view
        /// model.
        /// </summary>
        public AvailableCalendarsPage()
        {
            InitializeComponent();
        }
    }
}
