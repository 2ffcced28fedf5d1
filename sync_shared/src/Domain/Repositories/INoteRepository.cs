/*
 * Declares the storage contract for Note records on top of ITableRepository<Note>. It combines
 * paged and parent-scoped listings, a search projection that yields SearchItem rather than Note,
 * and overall and per-folder counts. Its several single-note lookups all return Tasks, and every
 * write receives its timestamps from the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Search;

namespace sync_shared.Domain.Repositories
{
    public interface INoteRepository : ITableRepository<Note>
    {
        IEnumerable<Note> ListOrderedByCreationDate(int index, int range, bool ascendant = false);

        IEnumerable<Note> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true);

        /// <summary>
        /// Returns IEnumerable&lt;Note&gt; directly, not a Task, and the trash flag has no default.
        /// </summary>
        IEnumerable<Note> ListByParentIdAsync(string id, bool trash);

        IEnumerable<Note> ListOrderedByCreationDateDesc(bool trash);

        IEnumerable<Note> ListAllTitles(DateTimeOffset startDate, int range);
        IEnumerable<SearchItem> ListAllForSearch();
        IEnumerable<Note> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);

        IEnumerable<String> ListAllIds();
        int AllCount(bool trash = false);
        /// <summary>
        /// The string overload takes a folder id; both AllCount overloads default trash to false.
        /// </summary>
        int AllCount(string folderid, bool trash = false);
        /// <summary>
        /// The folder id comes before the note id, so the two string arguments must not be swapped
        /// at call sites.
        /// </summary>
        Task<Note> GetByNoteIdAsync(string folderid, string id);
        Task<Note> GetAnyActiveAsync();
        Task<Note> GetAnyRevisedAsync();
        Task<Note> GetAnyNoteEventAsync(string noteeventid);
        Task<Note> GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId, bool trash = false);
        Task<Note> GetByIdAsync(string id);
        Task<Note> AddAsync(Note copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<Note> UpdateAsync(string id, Note copy, DateTimeOffset updatedAt);
        Task<Note> RemoveAsync(string id);
    }
}
