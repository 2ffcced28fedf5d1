/*
 * Declares the storage contract for NotePage records on top of ITableRepository<NotePage>. It adds
 * parent-scoped and reminder listings, a lookup by integer page and paper ids, and an alert-id
 * lookup beside the usual Task-based get, add, update and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface INotePageRepository : ITableRepository<NotePage>
    {
        IEnumerable<NotePage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<NotePage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        IEnumerable<NotePage> ListOrderedByPageFromParentId(string id, bool trash);
        IEnumerable<NotePage> ListOrderedByCreationDateWithReminders();
        /// <summary>
        /// Both ids are ints here, while every other identifier in this interface is a string.
        /// </summary>
        IEnumerable<NotePage> ListByPageAndPaperIds(int pageid, int paperid);
        /// <summary>
        /// Returns NotePage directly rather than a Task, so it is called without await.
        /// </summary>
        NotePage GetByAlertIdAsync(string alertid);
        IEnumerable<String> ListAllIds();
        Task<NotePage> GetByIdAsync(string id);
        Task<NotePage> AddAsync(NotePage copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<NotePage> UpdateAsync(string id, NotePage copy, DateTimeOffset updatedAt);
        Task<NotePage> RemoveAsync(string id);
    }
}
