/*
 * Declares flash card folder access built on ISyncService. It covers listings that are paged,
 * after an updated date, of parent or sub folders, by color, by note event or with reminders, plus
 * lookups by color, alert id and id, and async add, update and delete. The trash and ascendant
 * flags are false when omitted.
 */
using sync_shared.Domain.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface IFlashCardFolderService : ISyncService
    {
        IEnumerable<FlashCardFolder> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<FlashCardFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// Takes a start date and no paging arguments, so every match comes back in one sequence.
        /// </summary>
        IEnumerable<FlashCardFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false);
        IEnumerable<FlashCardFolder> ListNotOrderedParentFlashCardFolders();
        IEnumerable<FlashCardFolder> ListNotOrderedSubFlashCardFolders(string parentId);
        IEnumerable<FlashCardFolder> ListOrderedByCreationDateWithReminders();
        IEnumerable<FlashCardFolder> ListNotOrderedParentColorFlashCardFolders();
        IEnumerable<FlashCardFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);

        Task<FlashCardFolder> GetAnyRevisedAsync();
        IEnumerable<FlashCardFolder> ListOrderedWithReminders();
        Task<FlashCardFolder> GetAnyNoteEventAsync(string noteeventid);
        Task<FlashCardFolder> FindByColorAsync(int color);
        /// <summary>
        /// Despite the Async suffix this returns FlashCardFolder directly, not a Task, so callers
        /// do not await it.
        /// </summary>
        FlashCardFolder GetByAlertIdAsync(string alertid);
        Task<FlashCardFolder> GetByIdAsync(string id);
        Task<FlashCardFolder> AddAsync(FlashCardFolder item);
        Task<FlashCardFolder> UpdateAsync(string id, FlashCardFolder copy);
        Task<FlashCardFolder> DeleteAsync(string id);
        /// <summary>
        /// Shares the signature of AddAsync: it takes a FlashCardFolder and returns one.
        /// </summary>
        Task<FlashCardFolder> AddNotTrackAsync(FlashCardFolder item);
    }
}
