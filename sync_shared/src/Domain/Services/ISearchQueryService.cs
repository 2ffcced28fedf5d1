/*
 * Declares search query storage: one paged listing by creation date and async get, add, update and
 * remove calls that return a SearchQuery. Every call except add takes a query id.
 */
using sync_shared.Domain.Models.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface ISearchQueryService
    {
        IEnumerable<SearchQuery> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        Task<SearchQuery> GetByIdAsync(string queryid);

        Task<SearchQuery> AddAsync(SearchQuery item);

        Task<SearchQuery> UpdateAsync(string queryid,  SearchQuery copy);

        Task<SearchQuery> RemoveAsync(string queryid);
    }
}
