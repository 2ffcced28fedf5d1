/*
 * Declares note event access built on ISyncService. It offers paged listings by creation or
 * updated date, an unpaged listing between two dates, and async get, add, update and delete by id.
 */
using sync_shared.Domain.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface INoteEventService : ISyncService
    {
        IEnumerable<NoteEvent> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<NoteEvent> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// Takes both date bounds plus isuser and isappointment flags, none of which has a default.
        /// </summary>
        IEnumerable<NoteEvent> ListNotOrderedInDateRange(
            System.DateTimeOffset startDate,
            System.DateTimeOffset endDate,
            bool isuser,
            bool isappointment);
        Task<NoteEvent> GetByIdAsync(string id);
        Task<NoteEvent> AddAsync(
            NoteEvent item);
        Task<NoteEvent> UpdateAsync(string id,
           NoteEvent copy);
        Task<NoteEvent> DeleteAsync(string id);
    }
}
