/*
 * Declares the storage contract for NoteFolder records on top of ITableRepository<NoteFolder>.
 * Besides the paged listings and writes shared with the other repositories, it exposes folder-tree
 * queries for parent folders and for the sub-folders of a given parent id. It also offers lookups
 * by note-event id, color and title, and a title listing bounded by a start date and a range
 * count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface INoteFolderRepository : ITableRepository<NoteFolder>
    {
        IEnumerable<NoteFolder> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<NoteFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        IEnumerable<NoteFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false);
        IEnumerable<NoteFolder> ListNotOrderedParentNoteFolders();
        /// <summary>
        /// Takes only the parent id and has no trash flag, unlike the trash-aware listings around
        /// it.
        /// </summary>
        IEnumerable<NoteFolder> ListNotOrdereredSubNoteFolders(string parentId);
        IEnumerable<NoteFolder> ListNotOrderedParentColorNoteFolders();
        IEnumerable<NoteFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);
        /// <summary>
        /// This listing is bounded by a DateTimeOffset start and an int range rather than an index,
        /// and it returns whole NoteFolder objects rather than strings.
        /// </summary>
        IEnumerable<NoteFolder> ListAllTitles(DateTimeOffset startDate, int range);
        IEnumerable<String> ListAllIds();
        Task<NoteFolder> GetAnyNoteEventAsync(string noteeventid);
        Task<NoteFolder> FindByColorAsync(int color);
        Task<NoteFolder> FindByTitleAsync(string title);
        Task<NoteFolder> GetByIdAsync(string id);
        Task<NoteFolder> AddAsync(NoteFolder copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<NoteFolder> UpdateAsync(string id, NoteFolder copy, DateTimeOffset updatedAt);
        Task<NoteFolder> RemoveAsync(string id);
    }
}
