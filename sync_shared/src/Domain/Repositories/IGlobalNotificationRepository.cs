/*
 * Declares local storage access for GlobalNotification items, not built on ITableRepository:
 * paging by creation, update or expiration date, id listing, and async get, add, update and
 * remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface IGlobalNotificationRepository
    {
        IEnumerable<GlobalNotification> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<GlobalNotification> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// Uses the same index, range and ascendant parameters as the two listings above, but
        /// orders by expiration date.
        /// </summary>
        IEnumerable<GlobalNotification> ListOrderedByExpirationDate(int index, int range, bool ascendant = false);
        IEnumerable<string> ListAllIds();

        Task<GlobalNotification> GetByIdAsync(string id);

        /// <summary>
        /// Creation and update timestamps are separate arguments, so the caller supplies both
        /// values.
        /// </summary>
        Task<GlobalNotification> AddAsync(GlobalNotification copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<GlobalNotification> UpdateAsync(string id, GlobalNotification copy, DateTimeOffset updatedAt);
        Task<GlobalNotification> RemoveAsync(string id);
    }
}
