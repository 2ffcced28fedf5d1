/*
 * Declares the application-facing operations on Alert items. It provides paged and date-based
 * listings, Task-based get, add, update and delete without caller timestamps, and the same
 * pending-check, sync and reset members as the other services.
 */
using sync_shared.Domain.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface IAlertService
    {
        IEnumerable<Alert> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<Alert> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);

        IEnumerable<Alert> ListNotOrderedInDateRange(DateTimeOffset startDate, DateTimeOffset endDate);

        /// <summary>
        /// This method and the next both take a single DateTimeOffset and differ only in name, so
        /// callers must pick the intended one by name.
        /// </summary>
        IEnumerable<Alert> ListOrderedNextAlarmDate(DateTimeOffset startDate);
        IEnumerable<Alert> ListOrderedNextAlarm(DateTimeOffset date);

        Task<Alert> GetByIdAsync(string id);
        Task<Alert> AddAsync(Alert item);
        Task<Alert> UpdateAsync(string id, Alert copy);
        Task<Alert> DeleteAsync(string id);


        bool HasPendingOperations();
        Task<bool> HasRemotePendingOperations();
        Task<bool> SyncTableAsync(int range, TimeSpan delay, CancellationToken token = default(CancellationToken));
        Task<bool> ResetTableSynchronisation();
    }
}
