/*
 * A card as listed for browsing: id, title, creation date, folder id, optional color, its pages
 * and a separate page count.
 */
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;

namespace main_shared.ModelsDTO
{
	public class CardBrowsingDTO
	{
		public string Id { get; set; }
		public string Title { get; set; }
		public DateTimeOffset CreationDate { get; set; }
		public string CardFolderId { get; set; }
		public int? ColorValue { get; set; }
		public List<CardPageDTO> Pages { get; set; }
		public int PagesCount { get; set; }
	}
}
