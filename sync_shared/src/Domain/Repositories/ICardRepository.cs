/*
 * Declares local storage access for Card items on top of ITableRepository<Card>: date-ordered
 * paging and listing, listing by parent or note event, title, search and id listings, counts
 * overall or per folder, single-item lookups, and async add, update and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Search;

namespace sync_shared.Domain.Repositories
{
    public interface ICardRepository : ITableRepository<Card>
    {
        IEnumerable<Card> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// includeTrash defaults to true, while the trash flags on the note-event listing and the
        /// counts default to false.
        /// </summary>
        IEnumerable<Card> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true);
        /// <summary>
        /// Returns a plain IEnumerable, not a Task, so nothing is awaited; trash must be passed.
        /// </summary>
        IEnumerable<Card> ListByParentIdAsync(string id, bool trash);
        IEnumerable<Card> ListOrderedByCreationDateDesc(bool trash);
        IEnumerable<Card> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);

        IEnumerable<string> ListAllTitles();
        /// <summary>
        /// Yields SearchItem values from the search model namespace rather than Card entities.
        /// </summary>
        IEnumerable<SearchItem> ListAllForSearch();
        IEnumerable<string> ListAllIds();

        int AllCount(bool trash = false);
        /// <summary>
        /// Overload that scopes the count to one folderid string; the other overload counts with no
        /// folder filter.
        /// </summary>
        int AllCount(string folderid, bool trash = false);

        Task<Card> GetAnyActiveAsync();
        Task<Card> GetAnyRevisedAsync();
        Task<Card> GetAnyNoteEventAsync(string noteeventid);
        /// <summary>
        /// Returns the card directly rather than a Task; it takes a start date and parent id, and
        /// trash defaults to false.
        /// </summary>
        Card GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId, bool trash = false);

        Task<Card> GetByIdAsync(string id);

        Task<Card> AddAsync(Card copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<Card> UpdateAsync(string id, Card copy, DateTimeOffset updatedAt);
        Task<Card> RemoveAsync(string id);

    }
}
