using http_shared.Domain.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using sync_shared.Persistence.Remote;
using sync_shared.Persistences;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Services
{
    /// <summary>
    /// The SharingDocument table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class SharingDocumentService : TableSyncService<SharingDocument, ISharingDocumentRepository>, ISharingDocumentService
    {
        /// <summary>
        /// The local repository is built by the base class from its own database context, while the
        /// remote one is made here once, against the data host, for the lifetime of this service.
        /// </summary>
        public SharingDocumentService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new SharingDocumentRepository(context), new SharingDocumentRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<SharingDocument> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        public IEnumerable<SharingDocument> ListParentOrderedByCreationDateDesc(bool trash = false)
        {
            return _repository.ListParentOrderedByCreationDateDesc(trash);
        }

        /// <summary>
        /// Same filter as the ordered list below, but the order of the rows is left to the
        /// repository.
        /// </summary>
        public IEnumerable<SharingDocument> ListNotOrderedByParentId(string parentId, TableTypeDef type, bool trash = false)
        {
            return _repository.ListNotOrderedByParentId(parentId, type, trash);
        }

        public IEnumerable<SharingDocument> ListOrderedByParentId(string parentId, TableTypeDef type, bool trash = false)
        {
            return _repository.ListOrderedByParentId(parentId, type, trash);
        }

        /// <summary>
        /// Counts every row in the local table.
        /// </summary>
        public int AllCount()
        {
            return _repository.AllCount();
        }
    }
}
