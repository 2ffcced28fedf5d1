/*
 * A search: keyword text and an optional date range, bounded at either end or both.
 */
using System;

namespace main_shared.ModelsDTO.Search
{
	public class SearchQueryDTO
	{
		public string Keywords { get; set; }

		public DateTimeOffset? StartDateRange { get; set; }

		public DateTimeOffset? EndDateRange { get; set; }
	}
}
