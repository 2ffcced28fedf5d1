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
    /// The Appointment table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class AppointmentService : TableSyncService<Appointment, IAppointmentRepository>, IAppointmentService
    {
        /// <summary>
        /// Same wiring as the other table services: a local repository for each context, and one
        /// remote repository built here from the static DataServiceUrl.
        /// </summary>
        public AppointmentService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new AppointmentRepository(context), new AppointmentRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<Appointment> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        /// <summary>
        /// calendarpageid, the date bounds and trash are forwarded unchecked. An inverted range is
        /// not rejected here.
        /// </summary>
        public IEnumerable<Appointment> ListNotOrderedInDateRange(String calendarpageid, DateTimeOffset startDate, DateTimeOffset endDate, bool trash)
        {
            return _repository.ListNotOrderedInDateRange(calendarpageid, startDate, endDate, trash);
        }
    }
}
