/*
 * Declares the storage contract for Notification records on top of ITableRepository<Notification>.
 * It provides paged listings, two listings bounded by a start date and filtered by contact and
 * document flags, an id listing, and Task-based single-item operations.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface INotificationRepository : ITableRepository<Notification>
    {
        IEnumerable<Notification> ListOrderedByCreationDate(int index, int range, bool ascendant = false);

        IEnumerable<Notification> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);

        /// <summary>
        /// The contact and document flags have no defaults here or in the before-date variant, so
        /// callers must pass both explicitly.
        /// </summary>
        IEnumerable<Notification> ListOrderedAfterADate(DateTimeOffset startDate, bool contact, bool document);

        IEnumerable<Notification> ListOrderedBeforeADate(DateTimeOffset startDate, bool contact, bool document);

        IEnumerable<String> ListAllIds();
        Task<Notification> GetByIdAsync(string id);
        Task<Notification> AddAsync(Notification copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<Notification> UpdateAsync(string id, Notification copy, DateTimeOffset updatedAt);
        Task<Notification> RemoveAsync(string id);
    }
}
