namespace mobile_handler.Domain.Models
{
    /// <summary>
    /// Calendar registered on the local device.
    /// </summary>
    public class MobileCalendar
    {
        public string Title { get; set; }

        public string AccountName { get; set; }

        /// <summary>
        /// Identifier used to match events to this calendar.
        /// </summary>
        public string MobileCalendarId { get; set; }
    }
}
