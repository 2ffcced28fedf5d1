/*
 * Declares the application-facing operations on CardFolder items. It mirrors the note folder
 * queries: paged listings, updated-after listings, parent and sub-folder listings, color and
 * note-event lookups, and a title listing. Writes take no timestamps and include a second add
 * entry point. The shared pending-check, sync and reset members follow.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Services
{
    public interface ICardFolderService
    {
        IEnumerable<CardFolder> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<CardFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        IEnumerable<CardFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false);
        IEnumerable<CardFolder> ListNotOrderedParentCardFolders();
        IEnumerable<CardFolder> ListNotOrdereredSubCardFolders(string parentId);
        IEnumerable<CardFolder> ListNotOrderedParentColorCardFolders();
        IEnumerable<CardFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);

        /// <summary>
        /// Returns plain strings and takes no arguments, unlike
        /// INoteFolderRepository.ListAllTitles, which takes a start date and a range.
        /// </summary>
        IEnumerable<String> ListAllTitles();
        Task<CardFolder> FindByColorAsync(int color);
        Task<CardFolder> GetAnyNoteEventAsync(string noteeventid);
        Task<CardFolder> GetByIdAsync(string id);
        Task<CardFolder> AddAsync(CardFolder item);
        Task<CardFolder> UpdateAsync(string id, CardFolder copy);
        Task<CardFolder> DeleteAsync(string id);
        /// <summary>
        /// Has the same signature as AddAsync, so call sites must name the one they intend.
        /// </summary>
        Task<CardFolder> AddNotTrackAsync(CardFolder item);

        bool HasPendingOperations();
        Task<bool> HasRemotePendingOperations();
        Task<bool> SyncTableAsync(int range, TimeSpan delay, CancellationToken token = default(CancellationToken));
        Task<bool> ResetTableSynchronisation();
    }
}
