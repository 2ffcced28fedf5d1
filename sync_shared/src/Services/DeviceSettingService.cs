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
    /// The DeviceSetting table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class DeviceSettingService : TableSyncService<DeviceSetting, IDeviceSettingRepository>, IDeviceSettingService
    {
        /// <summary>
        /// Same wiring as the other table services: a local repository for each context, and one
        /// remote repository built from the static DataServiceUrl.
        /// </summary>
        public DeviceSettingService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new DeviceSettingRepository(context), new DeviceSettingRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<DeviceSetting> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        /// <summary>
        /// Whatever the repository returns for deviceid, null included, is passed back unchanged.
        /// </summary>
        public DeviceSetting GetByDeviceId(string deviceid)
        {
            return _repository.GetByDeviceId(deviceid);
        }
    }
}
