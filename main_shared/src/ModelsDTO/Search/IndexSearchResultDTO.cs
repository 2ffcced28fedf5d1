/*
 * Types for a content search hit: a point, a highlight rectangle made from two corner points, and
 * the hit itself. The hit carries its item data, an overall score, a score and color per keyword,
 * a page count and parent folder names.
 */
using main_shared.ModelsDTO.Attributes;
using System;
using System.Collections.Generic;

namespace main_shared.ModelsDTO.Search
{
	/// <summary>
	/// A point with float coordinates; Single and float are the same type.
	/// </summary>
	public class PointH
	{
		public Single X { get; set; }
		public Single Y { get; set; }

		public PointH(float X, float Y)
		{
			this.X = X;
			this.Y = Y;
		}
	}

	public class HightlightDTO
	{
		public PointH TopLeft { get; set; }
		public PointH BottomRight { get; set; }
	}

	public class IndexSearchResultDTO
	{
		public string Id { get; set; }
		public HomeItemType Type { get; set; }
		public string Title { get; set; }
		public DateTimeOffset CreationDate { get; set; }
		public int? ColorValue { get; set; }
		public ColorResultType? ColorResult { get; set; }

		// Result Parameters
		public Double Score { get; set; }
		// Dictionary of searched Keywords and mean scores
		public Dictionary<string, ParamsKeyWordResultDTO> KeyWordsResult { get; set; }
		public int PagesCount { get; set; }

		public IEnumerable<string> ParentFolderNames { get; set; }
	}
}
