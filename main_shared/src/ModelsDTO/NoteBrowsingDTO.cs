/*
 * A note as listed for browsing: id, title, creation date, folder id, optional color, its page
 * objects and a page count kept apart from that list.
 */
using System;
using System.Collections.Generic;
using sync_shared.Domain.Models;
using sync_shared.Services.OpenAPI.v1;

namespace main_shared.ModelsDTO
{
	public class NoteBrowsingDTO
	{
		public string Id { get; set; }

		public string Title { get; set; }

		public DateTimeOffset CreationDate { get; set; }

		public string NoteFolderId { get; set; }

		public int? ColorValue { get; set; }

		public List<NotePageDTO> Pages { get; set; }

		public int PagesCount { get; set; }
	}
}
