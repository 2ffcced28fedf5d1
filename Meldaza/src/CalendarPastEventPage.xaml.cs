namespace Meldaza
{
    public partial class CalendarPastEventPage : ContentPageBase
    {
        /// <summary>
        /// Reached by the navigation key "CalendarPastEventViewModel", which binds that view model.
        /// </summary>
        public CalendarPastEventPage()
        {
            InitializeComponent();
        }
    }
}
