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
    /// The NotePage table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class NotePageService : TableSyncService<NotePage, INotePageRepository>, INotePageService
    {
        public NotePageService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new NotePageRepository(context), new NotePageRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<NotePage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        public IEnumerable<NotePage> ListOrderedByPageFromParentId(string id, bool trash = false)
        {
            return _repository.ListOrderedByPageFromParentId(id, trash);
        }

        public IEnumerable<NotePage> ListOrderedByCreationDateWithReminders()
        {
            return _repository.ListOrderedByCreationDateWithReminders();
        }

        public IEnumerable<NotePage> ListByPageAndPaperIds(int pageid, int paperid)
        {
            return _repository.ListByPageAndPaperIds(pageid, paperid);
        }

        public NotePage GetByAlertIdAsync(string alertid)
        {
            return _repository.GetByAlertIdAsync(alertid);
        }
    }
}
