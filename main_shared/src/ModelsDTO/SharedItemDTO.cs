using main_shared.ModelsDTO.Attributes;
using sync_shared.Services.OpenAPI.v2;
using System;
using System.Collections.Generic;

namespace main_shared.ModelsDTO
{
	/// <summary>
	/// Folder, album or card shared with the user; which fields are filled depends on SharedType.
	/// </summary>
	public class SharedItemDTO
	{
		public string Id { get; set; }
		public DateTimeOffset CreationDate { get; set; }
		public string Title { get; set; }
		public int ItemsCount { get; set; }
		public int? ColorValue { get; set; }

		public SharedItemType SharedType { get; set; }

		// For Shared folder and album
		public List<string> ListBlobImageId { get; set; }
		/// <summary>
		/// Nested shared items, which lets a shared folder hold further shared items.
		/// </summary>
		public IEnumerable<SharedItemDTO> ListSharedItems { get; set; }

		// For Shared folder, album and card
		public string ContactPseudoName { get; set; }

		// For Shared card
		public SharingZipDTO SharingItemZipDTO { get; set; }
	}
}
