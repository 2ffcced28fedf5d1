/*
 * Declares per-table synchronization bookkeeping keyed by table name. A table's tracker can be
 * initialized, read, reset, set from the latest item operation, and updated with pulled and pushed
 * counts and a synchronized time.
 */
using System;
using System.Threading.Tasks;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;

namespace sync_shared.Domain.Repositories
{
  
    public interface ITrackTableRepository
    {
        /// <summary>
        /// This is the only synchronous member; the others return Tasks that must be awaited.
        /// </summary>
        void InitTableTracker(string tablename);
        Task ResetTableTrackerAsync(string tablename);
        Task<TrackTable> GetTableTrackerAsync(string tablename);

        Task SetTableTrackerAsync(string tablename, string ItemId, OperationType OpType, DateTimeOffset UpdatedAt);

        Task SetTablePulledAsync(string tablename, int pulled, string error);

        Task SetTablePushedAsync(string tablename, int pushed);

        Task SetSynchronizedAtAsync(string tablename);
        
    }
}
