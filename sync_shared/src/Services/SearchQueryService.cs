/*
 * Creates, reads, updates, deletes and pages saved search queries. Each call goes to a repository
 * built over the store's context. Add and remove then call the store's unit of work to commit, and
 * update commits only when the query was found. Reads go straight to the repository and commit
 * nothing. Timestamps passed to the repository are taken as UTC now at the moment of each call.
 */
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using sync_shared.Persistences;
using sync_shared.Persistences.Contexts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Services {
    public class SearchQueryService : ISearchQueryService {

        private static readonly object _monitor = new object ();

        private readonly AppDbContext _dbContext;
        private readonly IUnitOfWork _unitwork;
        private readonly ISearchQueryRepository _searchQueryRepository;

        /// <summary>
        /// The context and unit of work both come from the same store, and the repository is
        /// created here over that context rather than injected.
        /// </summary>
        public SearchQueryService (AppDbStore _dbStore) {
            _dbContext = _dbStore.GetContext ();
            _unitwork = _dbStore.GetUnitOfWork ();
            _searchQueryRepository = new SearchQueryRepository (_dbContext);
        }

        /// <summary>
        /// Paging and ordering are left entirely to the repository, and nothing is committed since
        /// nothing is written.
        /// </summary>
        public IEnumerable<SearchQuery> ListOrderedByCreationDate (int index, int range, bool ascendant = false) {
            return _searchQueryRepository.ListOrderedByCreationDate (index, range, ascendant);
        }

        public async Task<SearchQuery> GetByIdAsync (string queryid) {
            return await _searchQueryRepository.GetByIdAsync (queryid);
        }

        /// <summary>
        /// The repository result is returned only after the commit finishes, so the caller sees an
        /// item that has been saved.
        /// </summary>
        public async Task<SearchQuery> AddAsync (SearchQuery copy) {
            var item = await _searchQueryRepository.AddAsync (copy, DateTimeOffset.UtcNow);
            await _unitwork.CompleteAsync ();
            return item;
        }

        /// <summary>
        /// Only Keywords and the two date-range bounds are copied onto the loaded entity, and any
        /// other fields of copy are ignored. If no query matches queryid, nothing is written or
        /// committed and null is returned.
        /// </summary>
        public async Task<SearchQuery> UpdateAsync (string queryid, SearchQuery copy) {
            var item = await _searchQueryRepository.GetByIdAsync (queryid);
            if (item != null) {
                item.Keywords = copy.Keywords;
                item.StartDateRange = copy.StartDateRange;
                item.EndDateRange = copy.EndDateRange;
                await _searchQueryRepository.UpdateAsync (queryid, item, DateTimeOffset.UtcNow);
                await _unitwork.CompleteAsync ();
            }
            return item;
        }

        /// <summary>
        /// The commit runs whatever the repository returns, unlike UpdateAsync, which commits only
        /// when the item exists.
        /// </summary>
        public async Task<SearchQuery> RemoveAsync (string queryid) {
            var item = await _searchQueryRepository.RemoveAsync (queryid);
            await _unitwork.CompleteAsync ();
            return item;
        }

    }
}
