/*
 * A document-sharing notification: the sharing id, the contact's id and name, the item type, an
 * optional color and an optional sharing date.
 */
using main_shared.ModelsDTO.Attributes;
using sync_shared.Domain.Models;
using System;

namespace main_shared.ModelsDTO.Notification
{
	public class SharingDocumentNotificationDTO
	{
		public string SharingDocumentId { get; set; }
		public string ContactId { get; set; }
		public string ContactName { get; set; }
		public HomeItemType ItemTypeDef { get; set; }
		public int? ColorValue { get; set; }
		public DateTimeOffset? SharingDate { get; set; }
	}
}
