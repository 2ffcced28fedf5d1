/*
 * Declares local storage access for DeviceSetting items on top of ITableRepository<DeviceSetting>:
 * date-ordered paging, id listing, lookups by device id or row id, and async add, update and
 * remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface IDeviceSettingRepository : ITableRepository<DeviceSetting>
    {
        IEnumerable<DeviceSetting> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<DeviceSetting> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        IEnumerable<string> ListAllIds();
        /// <summary>
        /// Looks up by a deviceid string and returns the setting directly, unlike GetByIdAsync
        /// below, which returns a Task.
        /// </summary>
        DeviceSetting GetByDeviceId(string deviceid);
        Task<DeviceSetting> GetByIdAsync(string id);
        /// <summary>
        /// Creation and update timestamps are separate arguments, so the caller supplies both
        /// values.
        /// </summary>
        Task<DeviceSetting> AddAsync(DeviceSetting copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<DeviceSetting> UpdateAsync(string id, DeviceSetting copy, DateTimeOffset updatedAt);
        Task<DeviceSetting> RemoveAsync(string id);

    }
}
