/*
 * Declares a title search that takes the same inputs as the index search but returns
 * TitleSearchResultDTO results.
 */
using main_shared.ModelsDTO.Search;
using sync_shared.Domain.Models.Search;

namespace main_shared.Domains.Aggregations;

public interface ISearchTitleAggregation
{
    Task<IEnumerable<TitleSearchResultDTO>> SearchDocuments(SearchQueryDTO query, IEnumerable<SearchItem> listsearch, CancellationToken token);
}
