/*
 * Declares the store of tracked item operations per table. Add, update and delete operations are
 * each recorded with an item id, a timestamp and a table name. The records can then be listed,
 * marked as pushed with a status and an optional error, optimized per table, or removed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Base;

namespace sync_shared.Domain.Repositories
{
    
    public interface ITrackOperationRepository
    {
        /// <summary>
        /// range is a nullable int here, unlike the plain int ranges in the other repositories.
        /// </summary>
        IEnumerable<TrackOperation> ListOrderByUpdate(string tablename, int? range);
        IEnumerable<TrackOperation> ListOrderedOfErrors(string tablename, int? range);
        Task<TrackOperation> TrackAddAsync(string itemId, DateTimeOffset updatedAt, string tablename);
        Task<TrackOperation> TrackUpdateAsync(string itemId, DateTimeOffset updatedAt, string tablename);
        Task<TrackOperation> TrackDeleteAsync(string itemId, DateTimeOffset updatedAt, string tablename);
        /// <summary>
        /// error defaults to null, so callers can report a status without an error message.
        /// </summary>
        Task Pushed(string id, int status, string error = null);
        bool HasPendingOperations(string tablename);
        Task OptimizeTable(string tablename);
        Task Remove(string id);        
    }
}
