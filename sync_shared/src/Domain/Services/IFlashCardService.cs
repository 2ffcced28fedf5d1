/*
 * Declares flash card access built on ISyncService: paged and unpaged listings, a search
 * projection returning SearchItem values, counts overall or per folder, and async get, add, update
 * and delete. The trash flag is false whenever it is optional.
 */
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Search;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface IFlashCardService : ISyncService
    {
        IEnumerable<FlashCard> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// includeTrash is true when omitted, unlike the trash flags elsewhere in this interface.
        /// </summary>
        IEnumerable<FlashCard> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash=true);
        IEnumerable<FlashCard> ListByParentId(string id, bool trash = false);
        IEnumerable<FlashCard> ListOrderedByCreationDateDesc(bool trash);
        IEnumerable<SearchItem> ListAllForSearch();
        IEnumerable<FlashCard> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false);

        int AllCount(bool trash = false);

        /// <summary>
        /// This AllCount overload is scoped by a folder id string.
        /// </summary>
        int AllCount(string folderid, bool trash = false);
        Task<FlashCard> GetAnyNoteEventAsync(string noteeventid);
        /// <summary>
        /// Returns FlashCard directly despite the Async suffix, and parentId is null when omitted.
        /// </summary>
        FlashCard GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId = null, bool trash = false);

        Task<FlashCard> GetByIdAsync(string id);

        Task<FlashCard> AddAsync(FlashCard item);

        Task<FlashCard> UpdateAsync(string id, FlashCard copy);

        Task<FlashCard> DeleteAsync(string id);

    }
}
