/*
 * Declares local storage access for FlashCardPage items on top of ITableRepository<FlashCardPage>:
 * date-ordered paging, pages ordered under a parent id, id listing, and async get, add, update and
 * remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface IFlashCardPageRepository : ITableRepository<FlashCardPage>
    {
        IEnumerable<FlashCardPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<FlashCardPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// trash has no default, so every caller must pass it.
        /// </summary>
        IEnumerable<FlashCardPage> ListOrderedByPageFromParentId(string id, bool trash);

        IEnumerable<string> ListAllIds();

        Task<FlashCardPage> GetByIdAsync(string id);

        /// <summary>
        /// Creation and update timestamps are separate arguments, so the caller supplies both
        /// values.
        /// </summary>
        Task<FlashCardPage> AddAsync(FlashCardPage copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<FlashCardPage> UpdateAsync(string id, FlashCardPage copy, DateTimeOffset updatedAt);
        Task<FlashCardPage> RemoveAsync(string id);
    }
}
