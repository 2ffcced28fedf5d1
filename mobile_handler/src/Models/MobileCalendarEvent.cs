using System;

namespace mobile_handler.Domain.Models
{
    /// <summary>
    /// Event registered in a calendar of the local device.
    /// </summary>
    public class MobileCalendarEvent
    {
        public string Title { get; set; }

        public DateTimeOffset StartDate { get; set; }

        public DateTimeOffset EndDate { get; set; }

        public string MobileEventId { get; set; }

        /// <summary>
        /// Matches MobileCalendar.MobileCalendarId of the calendar holding the event.
        /// </summary>
        public string MobileCalendarId { get; set; }

        /// <summary>
        /// Links the device event to a note event; the name alone does not show whether it may be
        /// null.
        /// </summary>
        public string NoteEventId { get; set; }
    }
}
