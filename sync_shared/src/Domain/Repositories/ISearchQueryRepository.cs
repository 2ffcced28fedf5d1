/*
 * Declares storage for SearchQuery items keyed by a query id. Unlike the table repositories, it
 * extends no base interface, offers a single listing, and its add takes only a creation timestamp.
 */
using System;

using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models.Base;

namespace sync_shared.Domain.Repositories
{
    public interface ISearchQueryRepository
    {
        IEnumerable<SearchQuery> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        Task<SearchQuery> GetByIdAsync(string queryid);
        Task<SearchQuery> AddAsync(SearchQuery copy, DateTimeOffset createdAt);
        Task<SearchQuery> UpdateAsync(string queryid, SearchQuery copy, DateTimeOffset updatedAt);
        Task<SearchQuery> RemoveAsync(string queryid);
    }
}
