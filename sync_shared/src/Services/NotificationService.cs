using http_shared.Domain.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Base;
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
    /// The Notification table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class NotificationService : TableSyncService<Notification, INotificationRepository>, INotificationService
    {
        public NotificationService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new NotificationRepository(context), new NotificationRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<Notification> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        public IEnumerable<Notification> ListOrderedAfterADate(DateTimeOffset startDate, bool contact, bool document = false)
        {
            return _repository.ListOrderedAfterADate(startDate, contact, document);
        }

        public IEnumerable<Notification> ListOrderedBeforeADate(DateTimeOffset startDate, bool contact, bool document)
        {
            return _repository.ListOrderedBeforeADate(startDate, contact, document);
        }

        /// <summary>
        /// As HasRemotePendingOperations, asked of the server only once delay has passed since the
        /// table's last sync.
        /// </summary>
        public async Task<bool> HasRemotePendingOperations(TimeSpan delay)
        {
            TrackTable table = await _trackTable.GetTableTrackerAsync(_typeOfTable);
            if (table.SynchronizedAt.Add(delay) > DateTimeOffset.UtcNow)
            {
                return false;
            }
            return await HasRemotePendingOperations();
        }
    }
}
