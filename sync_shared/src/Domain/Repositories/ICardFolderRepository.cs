/*
 * Declares local storage access for CardFolder items: date-ordered paging, listing after an update
 * date, parent, color-parent and sub-folder listings, lookups by note event or color, title and id
 * listings, and async add, update and remove. Unlike the Card and CardPage repositories, it does
 * not extend ITableRepository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface ICardFolderRepository
    {
        IEnumerable<CardFolder> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<CardFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// trash defaults to false, so omitting it requests the non-trash set.
        /// </summary>
        IEnumerable<CardFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false);
        IEnumerable<CardFolder> ListNotOrderedParentCardFolders();
        IEnumerable<CardFolder> ListNotOrderedParentColorCardFolders();
        /// <summary>
        /// Sub-folders are selected by the parentId string.
        /// </summary>
        IEnumerable<CardFolder> ListNotOrdereredSubCardFolders(string parentId);
        IEnumerable<CardFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);

        IEnumerable<string> ListAllTitles();
        IEnumerable<string> ListAllIds();

        Task<CardFolder> GetAnyNoteEventAsync(string noteeventid);
        /// <summary>
        /// The color is passed as an int.
        /// </summary>
        Task<CardFolder> FindByColorAsync(int color);

        Task<CardFolder> GetByIdAsync(string id);
        /// <summary>
        /// Creation and update timestamps are separate arguments, so the caller supplies both
        /// values.
        /// </summary>
        Task<CardFolder> AddAsync(CardFolder copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<CardFolder> UpdateAsync(string id, CardFolder copy, DateTimeOffset updatedAt);
        Task<CardFolder> RemoveAsync(string id);
    }
}
