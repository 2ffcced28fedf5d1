/*
 * Declares the storage contract for NoteEvent records on top of ITableRepository<NoteEvent>: two
 * paged listings, an unordered date-range query, an id listing, and Task-based get, add, update
 * and remove that take caller-supplied timestamps.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface INoteEventRepository : ITableRepository<NoteEvent>
    {
        IEnumerable<NoteEvent> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<NoteEvent> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// Both flags are required, with no defaults, so every caller must choose them along with
        /// the two dates.
        /// </summary>
        IEnumerable<NoteEvent> ListNotOrderedInDateRange(DateTimeOffset startDate, DateTimeOffset endDate, bool isuser, bool isappointment);
        IEnumerable<String> ListAllIds();
        Task<NoteEvent> GetByIdAsync(string id);
        Task<NoteEvent> AddAsync(NoteEvent copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<NoteEvent> UpdateAsync(string id, NoteEvent copy, DateTimeOffset updatedAt);
        Task<NoteEvent> RemoveAsync(string id);
    }
}
