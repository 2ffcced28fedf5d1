/*
 * Declares flash card page access built on ISyncService. It offers paged listings by creation or
 * updated date, pages listed by a parent id, and async get, add, update and delete by id.
 */
using sync_shared.Domain.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{

    public interface IFlashCardPageService : ISyncService
    {
        IEnumerable<FlashCardPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<FlashCardPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// Takes no paging arguments, and trash is false when omitted.
        /// </summary>
        IEnumerable<FlashCardPage> ListOrderedByPageFromParentId(string id, bool trash = false);

        Task<FlashCardPage> GetByIdAsync(string id);

        Task<FlashCardPage> AddAsync(FlashCardPage item);

        Task<FlashCardPage> UpdateAsync(string id, FlashCardPage copy);

        Task<FlashCardPage> DeleteAsync(string id);

    }
}
