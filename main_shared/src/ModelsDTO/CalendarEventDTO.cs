using main_shared.ModelsDTO.Attributes;
using System;

namespace main_shared.ModelsDTO
{
	/// <summary>
	/// Calendar entry shown in the app; ReminderItem links it to a home item.
	/// </summary>
	public class CalendarEventDTO
	{
		public string Id { get; set; }

		public CalendarType Type { get; set; }

		public DateTimeOffset StartDate { get; set; }

		public DateTimeOffset EndDate { get; set; }

		public string Title { get; set; }

		/// <summary>
		/// Null means no colour has been set.
		/// </summary>
		public int? ColorValue { get; set; }

		public bool HasAttachments { get; set; }

		public int AlertDelayMinutes { get; set; }

		public bool IsNotified { get; set; }

		public bool IsRecurrentEvent { get; set; }

		public string ExternalCalendarTitle { get; set; }

		public HomeItemDTO ReminderItem { get; set; }

		// What the app's event form adds: the smart-margin image, the recurrence end and the items
		// attached (as items or by id)
		public string AppointmentImage { get; set; }

		public DateTimeOffset? RecurrentEndDate { get; set; }

		public System.Collections.Generic.List<HomeItemDTO> Attachments { get; set; }

		public string[] AttachmentHomeItemIds { get; set; }

		public CalendarEventDTO Clone() => (CalendarEventDTO)MemberwiseClone();
	}
}
