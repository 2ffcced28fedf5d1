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
    /// The FlashCard table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class FlashCardService : TableSyncService<FlashCard, IFlashCardRepository>, IFlashCardService
    {
        /// <summary>
        /// DataServiceUrl must be static to be used in the base-constructor call. One remote
        /// repository is created per instance, and a local repository is created for each context.
        /// </summary>
        public FlashCardService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new FlashCardRepository(context), new FlashCardRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        /// <summary>
        /// includeTrash defaults to true here, while the trash flags on the other methods default
        /// to false.
        /// </summary>
        public IEnumerable<FlashCard> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash=true)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant, includeTrash);
        }

        /// <summary>
        /// Unlike CardService, this calls the repository's synchronous ListByParentId.
        /// </summary>
        public IEnumerable<FlashCard> ListByParentId(string id, bool trash = false)
        {
            return _repository.ListByParentId(id, trash);
        }

        public IEnumerable<FlashCard> ListOrderedByCreationDateDesc(bool trash)
        {
            return _repository.ListOrderedByCreationDateDesc(trash);
        }

        public IEnumerable<SearchItem> ListAllForSearch()
        {
            return _repository.ListAllForSearch();
        }

        public IEnumerable<FlashCard> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false)
        {
            return _repository.ListNotOrderedByNoteEvent(noteeventid, trash);
        }

        public int AllCount(bool trash = false)
        {
            return _repository.AllCount(trash);
        }

        /// <summary>
        /// Counts within one folder. The overload above counts across all folders.
        /// </summary>
        public int AllCount(string folderid, bool trash = false)
        {
            return _repository.AllCount(folderid, trash);
        }

        public async Task<FlashCard> GetAnyNoteEventAsync(string noteeventid)
        {
            return await _repository.GetAnyNoteEventAsync(noteeventid);
        }

        /// <summary>
        /// Synchronous despite the name. parentId may be left null and is forwarded unchanged.
        /// </summary>
        public FlashCard GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId = null, bool trash = false)
        {
            return _repository.GetAnyLastCreatedAsync(startDate, parentId, trash);
        }
    }
}
