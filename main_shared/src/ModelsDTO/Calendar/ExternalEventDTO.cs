/*
 * A device calendar event: title, time span, its own and its calendar's ids, and a note event id.
 */
using System;

namespace main_shared.ModelsDTO.Calendar
{
	public class ExternalEventDTO
	{
		public string Title { get; set; }
		public DateTimeOffset StartDate { get; set; }
		public DateTimeOffset EndDate { get; set; }
		public string MobileEventId { get; set; }
		public string MobileCalendarId { get; set; }
		public string NoteEventId { get; set; }
	}
}
