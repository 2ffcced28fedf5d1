/*
 * Declares note folder access built on ISyncService. It covers listings after an updated date, of
 * parent or sub folders, by color, by note event and of titles, plus lookups by note event, color,
 * title and id, and async add, update and delete. The trash and ascendant flags are false when
 * omitted.
 */
using sync_shared.Domain.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface INoteFolderService : ISyncService
    {
        IEnumerable<NoteFolder> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<NoteFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        IEnumerable<NoteFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false);
        IEnumerable<NoteFolder> ListNotOrderedParentNoteFolders();
        IEnumerable<NoteFolder> ListNotOrdereredSubNoteFolders(string parentId);
        IEnumerable<NoteFolder> ListNotOrderedParentColorNoteFolders();
        IEnumerable<NoteFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);
        /// <summary>
        /// Takes a start date and a range but no index argument, unlike the two ListOrdered
        /// listings.
        /// </summary>
        IEnumerable<NoteFolder> ListAllTitles(DateTimeOffset startDate, int range);
        Task<NoteFolder> GetAnyNoteEventAsync(string noteeventid);
        Task<NoteFolder> FindByColorAsync(int color);
        Task<NoteFolder> FindByTitleAsync(string title);
        Task<NoteFolder> GetByIdAsync(string id);
        Task<NoteFolder> AddAsync(NoteFolder item);
        Task<NoteFolder> UpdateAsync(string id, NoteFolder copy);
        Task<NoteFolder> DeleteAsync(string id);
        /// <summary>
        /// Shares the signature of AddAsync: it takes a NoteFolder and returns one.
        /// </summary>
        Task<NoteFolder> AddNotTrackAsync(NoteFolder item);
    }
}
