using http_shared.Domain.Services;
using sync_shared.Domain.Models;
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
    /// The FlashCardPage table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class FlashCardPageService : TableSyncService<FlashCardPage, IFlashCardPageRepository>, IFlashCardPageService
    {
        /// <summary>
        /// Same wiring as the other table services: a local repository for each context, and one
        /// remote repository built from the static DataServiceUrl.
        /// </summary>
        public FlashCardPageService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new FlashCardPageRepository(context), new FlashCardPageRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<FlashCardPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        /// <summary>
        /// trash defaults to false, so trashed pages are left to the caller to request.
        /// </summary>
        public IEnumerable<FlashCardPage> ListOrderedByPageFromParentId(string id, bool trash = false)
        {
            return _repository.ListOrderedByPageFromParentId(id, trash);
        }
    }
}
