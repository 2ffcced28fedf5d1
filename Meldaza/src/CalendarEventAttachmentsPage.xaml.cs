namespace Meldaza
{
    public partial class CalendarEventAttachmentsPage : ContentPageBase
    {
        /// <summary>
        /// Reached by the navigation key "CalendarEventAttachmentsViewModel", which binds that view
        /// model.
        /// </summary>
        public CalendarEventAttachmentsPage()
        {
            InitializeComponent();
        }
    }
}
