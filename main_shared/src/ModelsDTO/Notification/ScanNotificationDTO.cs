/*
 * A scan notification: the item id, its type and a separate scan type (both optional), creation
 * date, color and folder title.
 */
using main_shared.ModelsDTO.Attributes;
using System;

namespace main_shared.ModelsDTO.Notification
{
	public class ScanNotificationDTO
	{
		public string HomeItemId { get; set; }

		public HomeItemType? ItemTypeDef { get; set; }

		public HomeItemType? ScanItemTypeDef { get; set; }

		public DateTimeOffset? CreatedDate { get; set; }

		public int? ColorValue { get; set; }

		public string FolderTitle { get; set; }
	}
}
