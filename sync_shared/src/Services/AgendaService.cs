using http_shared.Domain.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using sync_shared.Persistence.Remote;
using sync_shared.Persistences;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Services
{
    /// <summary>
    /// The Agenda table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class AgendaService : TableSyncService<Agenda, IAgendaRepository>, IAgendaService
    {
        /// <summary>
        /// DataServiceUrl is read inside the base-constructor call, so it has to be static. The
        /// lambda builds a local repository for each context it is given, while this service
        /// instance creates a single remote repository here.
        /// </summary>
        public AgendaService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new AgendaRepository(context), new AgendaRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        /// <summary>
        /// index and range are passed to the repository as given. Nothing here checks that they are
        /// non-negative.
        /// </summary>
        public IEnumerable<Agenda> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        /// <summary>
        /// Runs the same repository query as ListAllAgendaByCreationDate, so both methods return
        /// the same rows.
        /// </summary>
        public IEnumerable<Agenda> ListOrderedByCreationDate(bool ascendant = false)
        {
            return _repository.ListAllAgendaByCreationDate(ascendant);
        }

        public IEnumerable<Agenda> ListAllAgendaByCreationDate(bool ascendant = false)
        {
            return _repository.ListAllAgendaByCreationDate(ascendant);
        }

        public IEnumerable<Agenda> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate)
        {
            return _repository.ListNotOrderedAfterAnUpdatedDate(startDate);
        }

        /// <summary>
        /// Whatever the repository yields, null included, is passed back unchanged.
        /// </summary>
        public async Task<Agenda> FindBySubTitleAsync(string subtitle, int paperid)
        {
            return await _repository.FindBySubTitleAsync(subtitle, paperid);
        }

        public async Task<Agenda> FindByActiveAsync()
        {
            return await _repository.FindByActiveAsync();
        }
    }
}
