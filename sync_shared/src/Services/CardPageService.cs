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
    /// The CardPage table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class CardPageService : TableSyncService<CardPage, ICardPageRepository>, ICardPageService
    {
        /// <summary>
        /// Same wiring as the other table services: a local repository for each context, and one
        /// remote repository built from the static DataServiceUrl.
        /// </summary>
        public CardPageService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new CardPageRepository(context), new CardPageRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<CardPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        /// <summary>
        /// includeDeleted defaults to false, so callers must opt in to see deleted pages.
        /// </summary>
        public IEnumerable<CardPage> ListOrderedByPageFromParentId(string id, bool includeDeleted = false)
        {
            return _repository.ListOrderedByPageFromParentId(id, includeDeleted);
        }

        public IEnumerable<CardPage> ListOrderedByCreationDateWithReminders()
        {
            return _repository.ListOrderedByCreationDateWithReminders();
        }

        /// <summary>
        /// Synchronous despite the name: it returns the page directly.
        /// </summary>
        public CardPage GetByAlertIdAsync(string alertid)
        {
            return _repository.GetByAlertIdAsync(alertid);
        }
    }
}
