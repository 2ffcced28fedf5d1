/*
 * Full search result, with title matches and index matches kept in separate sequences.
 */
using System.Collections.Generic;

namespace main_shared.ModelsDTO.Search
{
	public class CompleteSearchResultDTO
	{
		public IEnumerable<TitleSearchResultDTO> listTitleSearchResult { get; set; }
		public IEnumerable<IndexSearchResultDTO> listIndexSearchResult { get; set; }
	}
}
