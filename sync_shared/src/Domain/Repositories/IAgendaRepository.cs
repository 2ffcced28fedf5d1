/*
 * Declares local storage access for Agenda items on top of ITableRepository<Agenda>: date-ordered
 * listing, listing after an update date, id listing, lookups by subtitle with paper id or by
 * active state, and async add, update and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface IAgendaRepository : ITableRepository<Agenda>
    {
        /// <summary>
        /// ascendant defaults to false; a default declared on an interface applies only to calls
        /// made through the interface type, while calls on the implementing class use that class's
        /// own default.
        /// </summary>
        IEnumerable<Agenda> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<Agenda> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        IEnumerable<Agenda> ListAllAgendaByCreationDate(bool ascendant = false);
        IEnumerable<Agenda> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate);
        IEnumerable<string> ListAllIds();
        /// <summary>
        /// The match needs both the subtitle string and an int paperid.
        /// </summary>
        Task<Agenda> FindBySubTitleAsync(string subtitle, int paperid);
        Task<Agenda> FindByActiveAsync();
        Task<Agenda> GetByIdAsync(string id);
        /// <summary>
        /// Creation and update timestamps are separate arguments, so the caller supplies both
        /// values for the new row.
        /// </summary>
        Task<Agenda> AddAsync(Agenda copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<Agenda> UpdateAsync(string id, Agenda copy, DateTimeOffset updatedAt);
        Task<Agenda> RemoveAsync(string id);
    }
}
