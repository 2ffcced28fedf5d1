/*
 * Declares a full-text search over given SearchItems that returns IndexSearchResultDTO results and
 * exposes found tag words keyed by two string levels.
 */
using main_shared.ModelsDTO.Search;
using sync_shared.Domain.Models.Search;

namespace main_shared.Domains.Aggregations;

public interface ISearchIndexAggregation
{
    Dictionary<string, Dictionary<string, List<search_shared.SearchFullText.FoundTagWords>>> TagsWordsBySearchItem { get; }
    Task<IEnumerable<IndexSearchResultDTO>> SearchDocuments(SearchQueryDTO query, IEnumerable<SearchItem> listsearch, CancellationToken token);
}
