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
    /// The Alert table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class AlertService : TableSyncService<Alert, IAlertRepository>, IAlertService
    {
        /// <summary>
        /// DataServiceUrl must be static because it is used in the base-constructor arguments. One
        /// remote repository is created for each service instance, and the lambda builds a local
        /// repository for each context.
        /// </summary>
        public AlertService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new AlertRepository(context), new AlertRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<Alert> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        /// <summary>
        /// The dates are forwarded unchecked, so a range whose start falls after its end is not
        /// rejected here.
        /// </summary>
        public IEnumerable<Alert> ListNotOrderedInDateRange(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            return _repository.ListNotOrderedInDateRange(startDate, endDate);
        }

        public IEnumerable<Alert> ListOrderedNextAlarmDate(DateTimeOffset startDate)
        {
            return _repository.ListOrderedNextAlarmDate(startDate);
        }

        public IEnumerable<Alert> ListOrderedNextAlarm(DateTimeOffset date)
        {
            return _repository.ListOrderedNextAlarm(date);
        }
    }
}
