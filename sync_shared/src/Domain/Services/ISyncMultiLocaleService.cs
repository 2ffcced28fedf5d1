using System;
using System.Threading;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    /// <summary>
    /// Sync of a read-only table kept per locale (pull only).
    /// </summary>
    public interface ISyncMultiLocaleService
    {
        Task<bool> HasRemotePendingOperations(string locale, TimeSpan delay);
        Task<bool> HasRemotePendingOperations(string locale);
        Task<bool> SyncTableAsync(string locale, int range, TimeSpan delay, CancellationToken token = default(CancellationToken));
        Task<bool> ResetTableSynchronisation();
    }
}
