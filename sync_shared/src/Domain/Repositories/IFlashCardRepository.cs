/*
 * Declares local storage access for FlashCard items on top of ITableRepository<FlashCard>:
 * date-ordered paging and listing, listing by parent or note event, search and id listings, counts
 * overall or per folder, single-item lookups, and async add, update and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Search;

namespace sync_shared.Domain.Repositories
{
    public interface IFlashCardRepository : ITableRepository<FlashCard>
    {
        IEnumerable<FlashCard> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// includeTrash defaults to true, while the trash flags on the note-event listing and the
        /// counts default to false.
        /// </summary>
        IEnumerable<FlashCard> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true);
        /// <summary>
        /// Returns a plain IEnumerable and takes a required trash flag.
        /// </summary>
        IEnumerable<FlashCard> ListByParentId(string id, bool trash);
        IEnumerable<FlashCard> ListOrderedByCreationDateDesc(bool trash);
        IEnumerable<FlashCard> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);

        IEnumerable<SearchItem> ListAllForSearch();
        int AllCount(bool trash = false);
        /// <summary>
        /// Overload that scopes the count to one folderid string; the other overload counts with no
        /// folder filter.
        /// </summary>
        int AllCount(string folderid, bool trash = false);

        Task<FlashCard> GetAnyNoteEventAsync(string noteeventid);
        /// <summary>
        /// Returns the flash card directly rather than a Task; it takes a start date and parent id,
        /// and trash defaults to false.
        /// </summary>
        FlashCard GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId, bool trash = false);
        IEnumerable<string> ListAllIds();

        Task<FlashCard> GetByIdAsync(string id);

        Task<FlashCard> AddAsync(FlashCard copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<FlashCard> UpdateAsync(string id, FlashCard copy, DateTimeOffset updatedAt);
        Task<FlashCard> RemoveAsync(string id);
    }
}
