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
    /// The NoteEvent table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class NoteEventService : TableSyncService<NoteEvent, INoteEventRepository>, INoteEventService
    {
        /// <summary>
        /// Same wiring as the other table services: a local repository for each context, and one
        /// remote repository built from the static DataServiceUrl.
        /// </summary>
        public NoteEventService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new NoteEventRepository(context), new NoteEventRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<NoteEvent> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        /// <summary>
        /// The two flags and the date bounds are forwarded unchecked. An inverted range is not
        /// rejected here.
        /// </summary>
        public IEnumerable<NoteEvent> ListNotOrderedInDateRange( System.DateTimeOffset startDate, System.DateTimeOffset endDate, bool isuser, bool isappointment)
        {
            return _repository.ListNotOrderedInDateRange(startDate, endDate, isuser, isappointment);
        }
    }
}
