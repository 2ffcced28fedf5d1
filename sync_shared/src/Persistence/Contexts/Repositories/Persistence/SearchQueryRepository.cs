/*
 * Stores and pages SearchQuery rows keyed by SearchQueryId, through the context from
 * BaseRepository. Listing uses untracked rows. Adds, updates and removals are staged on the shared
 * context and written when the caller saves it.
 */
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    /// <summary>
    /// SearchQuery Repository
    /// </summary>
    public class SearchQueryRepository : BaseRepository, ISearchQueryRepository
    {
        public SearchQueryRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Zero-based paging sorted by CreatedAt, newest first by default: index 1 with range 5
        /// gives rows 6 to 10. The sort and paging run in memory because models is typed as
        /// IEnumerable.
        /// </summary>
        public IEnumerable<SearchQuery> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<SearchQuery> models = _context.SearchQuerys.AsNoTracking();
            if (models == null)
            {
                return null;
            }
            IEnumerable<SearchQuery> orderedModels = null;
            if (!ascendant)
            {
                orderedModels = models.OrderByDescending(p => p.CreatedAt);
            }
            else
            {
                orderedModels = models.OrderBy(p => p.CreatedAt);
            }
            return orderedModels.Skip(index * range).Take(range);
        }

        public async Task<SearchQuery> GetByIdAsync(string queryid)
        {
            return await _context.SearchQuerys.FindAsync(queryid);
        }

        /// <summary>
        /// Returns null for a null copy. CreatedAt and UpdatedAt both get createdAt, so a new query
        /// starts out equal on both. A GUID is generated only when copy has no SearchQueryId.
        /// </summary>
        public async Task<SearchQuery> AddAsync(SearchQuery copy, DateTimeOffset createdAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = new SearchQuery(copy);
            if (String.IsNullOrEmpty(copy.SearchQueryId))
            {
                item.SearchQueryId = Guid.NewGuid().ToString();
            }
            item.CreatedAt = createdAt;
            item.UpdatedAt = createdAt;
            item.Keywords = copy.Keywords;
            item.StartDateRange = copy.StartDateRange;
            item.EndDateRange = copy.EndDateRange;
            await _context.SearchQuerys.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Only UpdatedAt, Keywords and the two date bounds change. Returns null when copy is null
        /// or no row has queryid.
        /// </summary>
        public async Task<SearchQuery> UpdateAsync(string queryid, SearchQuery copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = await _context.SearchQuerys.FindAsync(queryid);
            if (item != null)
            {
                item.UpdatedAt = updatedAt;
                item.Keywords = copy.Keywords;
                item.StartDateRange = copy.StartDateRange;
                item.EndDateRange = copy.EndDateRange;
                _context.SearchQuerys.Update(item);
            }
            return item;
        }

        /// <summary>
        /// Returns the entity marked for deletion, or null when queryid is unknown.
        /// </summary>
        public async Task<SearchQuery> RemoveAsync(string queryid)
        {
            var entity = await _context.SearchQuerys.FindAsync(queryid);
            if (entity != null)
            {
                _context.SearchQuerys.Remove(entity);
            }
            return entity;
        }
    }
}
