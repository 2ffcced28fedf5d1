/*
 * Declares note access built on ISyncService: paged and unpaged listings, a title listing bounded
 * by a start date and range, a search projection of SearchItem values, counts overall or per
 * folder, and async lookups with add, update and delete. Every lookup here returns a Task,
 * including GetAnyLastCreatedAsync.
 */
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Search;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface INoteService : ISyncService
    {
        IEnumerable<Note> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// includeTrash is true when omitted, the opposite of the optional trash flags, which are
        /// false.
        /// </summary>
        IEnumerable<Note> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true);
        IEnumerable<Note> ListByParentId(string id, bool trash = false);
        IEnumerable<Note> ListOrderedByCreationDateDesc(bool trash);
        IEnumerable<Note> ListAllTitles(DateTimeOffset startDate, int range);
        IEnumerable<Note> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);
        IEnumerable<SearchItem> ListAllForSearch();


        int AllCount(bool trash = false);

        int AllCount(string folderid, bool trash = false);
        Task<Note> GetAnyActiveAsync();

        Task<Note> GetAnyRevisedAsync();
        Task<Note> GetAnyNoteEventAsync(string noteeventid);
        Task<Note> GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId = null, bool trash = false);
        /// <summary>
        /// Takes a folder id along with the note id.
        /// </summary>
        Task<Note> GetByNoteIdAsync(string folderid, string id);
        Task<Note> GetByIdAsync(string id);
        Task<Note> AddAsync(Note item);
        Task<Note> UpdateAsync(string id, Note copy);
        Task<Note> DeleteAsync(string id);
    }
}
