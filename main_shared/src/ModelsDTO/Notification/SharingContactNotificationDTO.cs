/*
 * A contact-sharing notification: contact id, name and optional creation date.
 */
using System;

namespace main_shared.ModelsDTO.Notification
{
	public class SharingContactNotificationDTO
	{
		public string ContactId { get; set; }
		public string ContactName { get; set; }
		public DateTimeOffset? CreatedDate { get; set; }
	}
}
