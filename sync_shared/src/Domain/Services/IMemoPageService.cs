/*
 * Declares memo page access built on ISyncService. It offers paged listings by creation or updated
 * date, an unpaged creation-date listing, a reminder listing and a count. It also offers lookups
 * by alert id, last-created date and id, plus async add, update and delete.
 */
using sync_shared.Domain.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface IMemoPageService: ISyncService
    {
        IEnumerable<MemoPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// includeTrash is true when omitted, while the other trash flags here are false when
        /// omitted.
        /// </summary>
        IEnumerable<MemoPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true);
        IEnumerable<MemoPage> ListOrderedByCreationDateDesc(bool trash = false);
        IEnumerable<MemoPage> ListOrderedByCreationDateWithReminders();

        int AllCount(bool trash = false);
        /// <summary>
        /// This method and GetAnyLastCreatedAsync return MemoPage directly despite the Async
        /// suffix.
        /// </summary>
        MemoPage GetByAlertIdAsync(string alertid);
        MemoPage GetAnyLastCreatedAsync(DateTimeOffset startDate, bool trash = false);
        Task<MemoPage> GetByIdAsync(string id);

        Task<MemoPage> AddAsync(MemoPage item);

        Task<MemoPage> UpdateAsync(string id, MemoPage copy);

        Task<MemoPage> DeleteAsync(string id);

    }
}
