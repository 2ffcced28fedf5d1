using http_shared.Domain.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Search;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using sync_shared.Persistence.Remote;
using sync_shared.Persistences;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Services
{
    /// <summary>
    /// The Card table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class CardService : TableSyncService<Card, ICardRepository>, ICardService
    {
        /// <summary>
        /// DataServiceUrl is used in the base-constructor arguments and so must be static. One
        /// remote repository is made per instance, and a local repository is made for each context.
        /// </summary>
        public CardService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new CardRepository(context), new CardRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        /// <summary>
        /// includeTrash defaults to true here, unlike the trash flags on the other methods, which
        /// default to false.
        /// </summary>
        public IEnumerable<Card> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant, includeTrash);
        }

        /// <summary>
        /// Forwards to the repository's ListByParentIdAsync. Its result is returned as a plain
        /// IEnumerable, without awaiting.
        /// </summary>
        public IEnumerable<Card> ListByParentId(string id, bool trash = false)
        {
            return _repository.ListByParentIdAsync(id, trash);
        }

        public IEnumerable<Card> ListOrderedByCreationDateDesc(bool trash)
        {
            return _repository.ListOrderedByCreationDateDesc(trash);
        }

        public IEnumerable<String> ListAllTitles()
        {
            return _repository.ListAllTitles();
        }

        public async Task<Card> GetAnyActiveAsync()
        {
            return await _repository.GetAnyActiveAsync();
        }

        public async Task<Card> GetAnyRevisedAsync()
        {
            return await _repository.GetAnyRevisedAsync();
        }

        public IEnumerable<Card> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false)
        {
            return _repository.ListNotOrderedByNoteEvent(noteeventid, trash);
        }

        public IEnumerable<SearchItem> ListAllForSearch()
        {
            return _repository.ListAllForSearch();
        }

        /// <summary>
        /// Counts without a folder filter. The overload below narrows the count by folderid.
        /// </summary>
        public int AllCount(bool trash = false)
        {
            return _repository.AllCount(trash);
        }

        public int AllCount(string folderid, bool trash = false)
        {
            return _repository.AllCount(folderid, trash);
        }

        public async Task<Card> GetAnyNoteEventAsync(string noteeventid)
        {
            return await _repository.GetAnyNoteEventAsync(noteeventid);
        }

        /// <summary>
        /// Synchronous despite the name. parentId may be left null and is forwarded unchanged.
        /// </summary>
        public Card GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId = null, bool trash = false)
        {
            return _repository.GetAnyLastCreatedAsync(startDate, parentId, trash);
        }
    }
}
