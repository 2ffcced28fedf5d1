/*
 * Declares the application-facing operations on CardPage items: paged, parent-scoped and reminder
 * listings, an alert-id lookup, Task-based single-item operations without timestamps, and the
 * shared pending-check, sync and reset members.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Services
{
    public interface ICardPageService
    {
        IEnumerable<CardPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<CardPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// includeDeleted defaults to false, whereas the parent listing of INotePageRepository
        /// takes a required trash flag.
        /// </summary>
        IEnumerable<CardPage> ListOrderedByPageFromParentId(string id, bool includeDeleted = false);
        IEnumerable<CardPage> ListOrderedByCreationDateWithReminders();
        /// <summary>
        /// Returns CardPage directly rather than a Task, so it is called without await.
        /// </summary>
        CardPage GetByAlertIdAsync(string alertid);
        Task<CardPage> GetByIdAsync(string id);
        Task<CardPage> AddAsync(CardPage item);
        Task<CardPage> UpdateAsync(string id, CardPage copy);
        Task<CardPage> DeleteAsync(string id);

        bool HasPendingOperations();
        Task<bool> HasRemotePendingOperations();
        Task<bool> SyncTableAsync(int range, TimeSpan delay, CancellationToken token = default(CancellationToken));
        Task<bool> ResetTableSynchronisation();
    }
}
