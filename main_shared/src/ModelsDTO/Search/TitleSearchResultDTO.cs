/*
 * A title search hit: item id, type, title, creation date, optional color, an array of annotation
 * color values, page count and parent folder names.
 */
using main_shared.ModelsDTO.Attributes;
using System;
using System.Collections.Generic;

namespace main_shared.ModelsDTO.Search
{
	public class TitleSearchResultDTO
	{
		public string Id { get; set; }
		public HomeItemType Type { get; set; }
		public string Title { get; set; }
		public DateTimeOffset CreationDate { get; set; }
		public int? ColorValue { get; set; }
		public int[] ColorAnnotations { get; set; }
		public int PagesCount { get; set; }
		public IEnumerable<string> ParentFolderNames { get; set; }
	}
}
