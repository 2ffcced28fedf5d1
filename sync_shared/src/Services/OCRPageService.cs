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
    /// The OCRPage table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class OCRPageService : TableSyncService<OCRPage, IOCRPageRepository>, IOCRPageService
    {
        public OCRPageService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new OCRPageRepository(context), new OCRPageRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<OCRPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }
    }
}
