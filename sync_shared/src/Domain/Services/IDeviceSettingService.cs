using sync_shared.Domain.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    /// <summary>
    /// Declares device setting access on top of ISyncService. It offers two paged listings, a
    /// synchronous lookup by device id, and async get, add, update and delete by record id.
    /// </summary>
    public interface IDeviceSettingService:ISyncService
    {
        IEnumerable<DeviceSetting> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<DeviceSetting> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        DeviceSetting GetByDeviceId(string deviceid);

        Task<DeviceSetting> GetByIdAsync(string id);

        Task<DeviceSetting> AddAsync(DeviceSetting item);

        /// <summary>
        /// Takes the target id separately from the copy that supplies the values.
        /// </summary>
        Task<DeviceSetting> UpdateAsync(string id, DeviceSetting copy);

        Task<DeviceSetting> DeleteAsync(string id);
    }
}
