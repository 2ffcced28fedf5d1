/*
 * Declares local storage access for FlashCardFolder items on top of
 * ITableRepository<FlashCardFolder>: date-ordered paging, listing after an update date, parent,
 * color-parent and sub-folder listings, reminder listing, lookups by note event, color, revision
 * state or alert id, id listing, and async add, update and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface IFlashCardFolderRepository : ITableRepository<FlashCardFolder>
    {
        IEnumerable<FlashCardFolder> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<FlashCardFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// trash defaults to false, so omitting it requests the non-trash set.
        /// </summary>
        IEnumerable<FlashCardFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false);
        IEnumerable<FlashCardFolder> ListNotOrderedParentFlashCardFolders();
        /// <summary>
        /// Sub-folders are selected by the parentId string.
        /// </summary>
        IEnumerable<FlashCardFolder> ListNotOrderedSubFlashCardFolders(string parentId);
        IEnumerable<FlashCardFolder> ListOrderedByCreationDateWithReminders();
        IEnumerable<FlashCardFolder> ListNotOrderedParentColorFlashCardFolders();
        IEnumerable<FlashCardFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);

        Task<FlashCardFolder> GetAnyRevisedAsync();
        Task<FlashCardFolder> GetAnyNoteEventAsync(string noteeventid);
        /// <summary>
        /// The color is passed as an int.
        /// </summary>
        Task<FlashCardFolder> FindByColorAsync(int color);

        /// <summary>
        /// Returns the folder itself rather than a Task, so callers use the result without awaiting
        /// it.
        /// </summary>
        FlashCardFolder GetByAlertIdAsync(string alertid);

        IEnumerable<string> ListAllIds();

        Task<FlashCardFolder> GetByIdAsync(string id);

        /// <summary>
        /// Creation and update timestamps are separate arguments, so the caller supplies both
        /// values.
        /// </summary>
        Task<FlashCardFolder> AddAsync(FlashCardFolder copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<FlashCardFolder> UpdateAsync(string id, FlashCardFolder copy, DateTimeOffset updatedAt);
        Task<FlashCardFolder> RemoveAsync(string id);
    }

}
