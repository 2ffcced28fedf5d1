/*
 * Declares the storage contract for MemoPage records on top of ITableRepository<MemoPage>. It
 * provides paged and trash-aware listings, a count, lookups by alert id and by a start date, and
 * an id listing, all of which return results directly. Single-item reads and the add, update and
 * remove writes return Tasks, and every write takes its timestamps from the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface IMemoPageRepository : ITableRepository<MemoPage>
    {
        IEnumerable<MemoPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// includeTrash defaults to true, while the trash flags on AllCount and
        /// GetAnyLastCreatedAsync default to false.
        /// </summary>
        IEnumerable<MemoPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true);
        IEnumerable<MemoPage> ListOrderedByCreationDateDesc(bool trash);

        IEnumerable<MemoPage> ListOrderedByCreationDateWithReminders();
        int AllCount(bool trash = false);
        MemoPage GetByAlertIdAsync(string alertid);
        MemoPage GetAnyLastCreatedAsync(DateTimeOffset startDate, bool trash = false);
        IEnumerable<String> ListAllIds();
        Task<MemoPage> GetByIdAsync(string id);
        Task<MemoPage> AddAsync(MemoPage copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<MemoPage> UpdateAsync(string id, MemoPage copy, DateTimeOffset updatedAt);
        Task<MemoPage> RemoveAsync(string id);
    }
}
