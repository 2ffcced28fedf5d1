/*
 * Declares local storage access for CardPage items on top of ITableRepository<CardPage>:
 * date-ordered paging, pages ordered under a parent id, reminder listing, lookup by alert id, id
 * listing, and async get, add, update and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface ICardPageRepository : ITableRepository<CardPage>
    {
        IEnumerable<CardPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<CardPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// trash has no default, so every caller must pass it.
        /// </summary>
        IEnumerable<CardPage> ListOrderedByPageFromParentId(string id, bool trash);
        IEnumerable<CardPage> ListOrderedByCreationDateWithReminders();

        /// <summary>
        /// Returns the page itself rather than a Task, so callers use the result without awaiting
        /// it.
        /// </summary>
        CardPage GetByAlertIdAsync(string alertid);

        IEnumerable<string> ListAllIds();

        Task<CardPage> GetByIdAsync(string id);

        Task<CardPage> AddAsync(CardPage copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<CardPage> UpdateAsync(string id, CardPage copy, DateTimeOffset updatedAt);
        Task<CardPage> RemoveAsync(string id);
    }
}
