/*
 * Declares the application-facing operations on Agenda items. Unlike the repository writes, add,
 * update and delete take only the item or id, with no timestamps. It also adds sync controls:
 * local and remote pending checks, a table sync taking a range, a delay and an optional
 * CancellationToken, and a reset of synchronisation state.
 */
using sync_shared.Domain.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface IAgendaService
    {
        IEnumerable<Agenda> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<Agenda> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        IEnumerable<Agenda> ListOrderedByCreationDate(bool ascendant = false);
        IEnumerable<Agenda> ListAllAgendaByCreationDate(bool ascendant = false);
        IEnumerable<Agenda> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate);
       
        /// <summary>
        /// Matches on a subtitle together with an integer paper id, and both are required.
        /// </summary>
        Task<Agenda> FindBySubTitleAsync(string subtitle, int paperid);
        Task<Agenda> FindByActiveAsync();
        
        Task<Agenda> GetByIdAsync(string id);
        Task<Agenda> AddAsync(Agenda item);
        Task<Agenda> UpdateAsync(string id, Agenda copy);
        Task<Agenda> DeleteAsync(string id);


        bool HasPendingOperations();
        Task<bool> HasRemotePendingOperations();
        /// <summary>
        /// The token defaults to none, so a sync started without one cannot be cancelled by the
        /// caller.
        /// </summary>
        Task<bool> SyncTableAsync(int range, TimeSpan delay, CancellationToken token = default(CancellationToken));
        Task<bool> ResetTableSynchronisation();
    }
}
