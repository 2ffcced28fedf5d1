/*
 * Declares setting access keyed by a key id string, with async get, add, update, operation update
 * and remove calls that each return the Setting.
 */
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface ISettingService
    {
        Task<Setting> GetByIdAsync(string keyid);

        /// <summary>
        /// cloudOp is CloudOperationType.None when omitted.
        /// </summary>
        Task<Setting> AddAsync(string keyid, string keyvalue, CloudOperationType cloudOp = CloudOperationType.None);

        Task<Setting> UpdateAsync(string keyid, string keyvalue);

        Task<Setting> UpdateOperationAsync(string keyid, CloudOperationType cloudOp, CloudErrorType error);

        Task<Setting> RemoveAsync(string keyid);
    }
}
