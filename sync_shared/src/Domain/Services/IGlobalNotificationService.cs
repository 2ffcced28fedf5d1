/*
 * Declares global notification access built on ISyncMultiLocaleService. It offers paged listings
 * by creation, updated or expiration date, async lookup by id, and a click call keyed by id.
 */
using sync_shared.Domain.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface IGlobalNotificationService : ISyncMultiLocaleService
    {
        IEnumerable<GlobalNotification> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<GlobalNotification> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        IEnumerable<GlobalNotification> ListOrderedByExpirationDate(int index, int range, bool ascendant = false);
        Task<GlobalNotification> GetByIdAsync(string id);
        /// <summary>
        /// Returns a bool task rather than the entity.
        /// </summary>
        Task<bool> ClickByIdAsync(string id);
    }
}
