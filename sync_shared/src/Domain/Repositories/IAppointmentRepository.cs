/*
 * Declares local storage access for Appointment items on top of ITableRepository<Appointment>:
 * date-ordered paging, a date-window query scoped to one calendar page, id listing, and async get,
 * add, update and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface IAppointmentRepository : ITableRepository<Appointment>
    {
        IEnumerable<Appointment> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<Appointment> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// Filters by a calendarpageid string plus a start and end date; trash has no default here,
        /// so every caller must pass it.
        /// </summary>
        IEnumerable<Appointment> ListNotOrderedInDateRange(string calendarpageid, DateTimeOffset startDate, DateTimeOffset endDate, bool trash);
        IEnumerable<string> ListAllIds();

        Task<Appointment> GetByIdAsync(string id);

        Task<Appointment> AddAsync(Appointment copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<Appointment> UpdateAsync(string id, Appointment copy, DateTimeOffset updatedAt);
        Task<Appointment> RemoveAsync(string id);

    }
}
