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
    /// The MemoPage table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class MemoPageService : TableSyncService<MemoPage, IMemoPageRepository>, IMemoPageService
    {
        /// <summary>
        /// Same wiring as the other table services: a local repository for each context, and one
        /// remote repository built from the static DataServiceUrl.
        /// </summary>
        public MemoPageService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new MemoPageRepository(context), new MemoPageRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        /// <summary>
        /// includeTrash defaults to true, so trashed memo pages are listed unless excluded.
        /// </summary>
        public IEnumerable<MemoPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant, includeTrash);
        }

        public IEnumerable<MemoPage> ListOrderedByCreationDateDesc(bool trash = false)
        {
            return _repository.ListOrderedByCreationDateDesc(trash);
        }

        public IEnumerable<MemoPage> ListOrderedByCreationDateWithReminders()
        {
            return _repository.ListOrderedByCreationDateWithReminders();
        }

        public int AllCount(bool trash = false)
        {
            return _repository.AllCount(trash);
        }

        /// <summary>
        /// Synchronous despite the name: it returns the page directly.
        /// </summary>
        public MemoPage GetByAlertIdAsync(string alertid)
        {
            return _repository.GetByAlertIdAsync(alertid);
        }

        /// <summary>
        /// Synchronous despite the name. Unlike the card lookups, it takes no parent id, only the
        /// date and the trash flag.
        /// </summary>
        public MemoPage GetAnyLastCreatedAsync(DateTimeOffset startDate, bool trash = false)
        {
            return _repository.GetAnyLastCreatedAsync(startDate, trash);
        }
    }
}
