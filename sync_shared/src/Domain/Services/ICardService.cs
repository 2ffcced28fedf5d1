/*
 * Declares the application-facing operations on Card items. It provides paged and parent-scoped
 * listings, a title listing, a SearchItem projection for search, overall and per-folder counts,
 * and lookups for any active, revised or note-event card. Writes take no timestamps, and the
 * shared pending-check, sync and reset members close the interface.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Search;

namespace sync_shared.Domain.Services
{
    public interface ICardService
    {
        IEnumerable<Card> ListOrderedByCreationDate(int index, int range, bool ascendant = false);

        IEnumerable<Card> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true);
        /// <summary>
        /// trash defaults to false here, while ListOrderedByCreationDateDesc below requires it.
        /// </summary>
        IEnumerable<Card> ListByParentId(string id, bool trash = false);

        IEnumerable<Card> ListOrderedByCreationDateDesc(bool trash);

        /// <summary>
        /// Returns titles as strings with no bounding arguments.
        /// </summary>
        IEnumerable<String> ListAllTitles();

        Task<Card> GetAnyActiveAsync();
        Task<Card> GetAnyRevisedAsync();

        IEnumerable<Card> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);

        IEnumerable<SearchItem> ListAllForSearch();
        int AllCount(bool trash = false);
        int AllCount(string folderid, bool trash = false);
        Task<Card> GetAnyNoteEventAsync(string noteeventid);
        /// <summary>
        /// Returns Card directly rather than a Task; parentId defaults to null and trash to false,
        /// so a call with only a start date is valid.
        /// </summary>
        Card GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId = null, bool trash = false);
        Task<Card> GetByIdAsync(string id);
        Task<Card> AddAsync(Card item);
        Task<Card> UpdateAsync(string id, Card copy);
        Task<Card> DeleteAsync(string id);

        bool HasPendingOperations();
        Task<bool> HasRemotePendingOperations();
        Task<bool> SyncTableAsync(int range, TimeSpan delay, CancellationToken token = default(CancellationToken));
        Task<bool> ResetTableSynchronisation();
    }
}
