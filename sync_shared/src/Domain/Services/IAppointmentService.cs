/*
 * Declares the application-facing operations on Appointment items. It provides paged listings, a
 * date-range query scoped to a calendar page, Task-based single-item operations without caller
 * timestamps, and the shared pending-check, sync and reset members.
 */
using sync_shared.Domain.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface IAppointmentService
    {
        IEnumerable<Appointment> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<Appointment> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// The calendar page id comes first, and trash has no default, so every caller must state
        /// it explicitly.
        /// </summary>
        IEnumerable<Appointment> ListNotOrderedInDateRange(String calendarpageid, DateTimeOffset startDate, DateTimeOffset endDate, bool trash);
        Task<Appointment> GetByIdAsync(string id);
        Task<Appointment> AddAsync(Appointment item);
        Task<Appointment> UpdateAsync(string id, Appointment copy);
        Task<Appointment> DeleteAsync(string id);

        /// <summary>
        /// Only the local pending check is synchronous; the remote check, sync and reset return
        /// Task&lt;bool&gt;.
        /// </summary>
        bool HasPendingOperations();
        Task<bool> HasRemotePendingOperations();
        Task<bool> SyncTableAsync(int range, TimeSpan delay, CancellationToken token = default(CancellationToken));
        Task<bool> ResetTableSynchronisation();
    }
}
