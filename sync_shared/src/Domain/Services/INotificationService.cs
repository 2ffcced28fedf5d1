/*
 * Declares notification access built on ISyncService. It offers paged listings by creation or
 * updated date, listings after or before a start date, async get, add, update and delete by id,
 * and a pending-operations check.
 */
using sync_shared.Domain.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface INotificationService : ISyncService
    {
        IEnumerable<Notification> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<Notification> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// document is optional here and false when omitted, but it is required in
        /// ListOrderedBeforeADate.
        /// </summary>
        IEnumerable<Notification> ListOrderedAfterADate(DateTimeOffset startDate, bool contact, bool document = false);
        IEnumerable<Notification> ListOrderedBeforeADate(DateTimeOffset startDate, bool contact, bool document);
        Task<Notification> GetByIdAsync(string id);
        Task<Notification> AddAsync(Notification item);
        Task<Notification> UpdateAsync(string id, Notification copy);
        Task<Notification> DeleteAsync(string id);
        /// <summary>
        /// Takes a TimeSpan delay and yields a bool task.
        /// </summary>
        Task<bool> HasRemotePendingOperations(TimeSpan delay);
    }
}
