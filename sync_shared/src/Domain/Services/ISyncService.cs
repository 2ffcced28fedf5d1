using System;
using System.Threading;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    /// <summary>
    /// Table sync with the server: local changes waiting to be pushed, remote ones to pull, the
    /// sync itself (pull, then push), and a reset that empties the table for a fresh pull.
    /// </summary>
    public interface ISyncService
    {
        bool HasPendingOperations();
        Task<bool> HasRemotePendingOperations();
        /// <summary>
        /// Range is the batch size; delay is the least time between two syncs of the table.
        /// </summary>
        Task<bool> SyncTableAsync(int range, TimeSpan delay, CancellationToken token = default(CancellationToken));
        Task<bool> ResetTableSynchronisation();
    }
}
