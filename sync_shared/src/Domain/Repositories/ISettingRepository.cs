/*
 * Declares key-based storage for Setting values with no base interface and no listing; each
 * operation is addressed by a string key and returns a Task.
 */
using System.Threading.Tasks;
using sync_shared.Domain.Models.Base;

namespace sync_shared.Domain.Repositories
{
    public interface ISettingRepository
    {
        Task<Setting> GetByIdAsync(string keyid);
        Task<Setting> AddAsync(string keyid, Setting copy, System.DateTimeOffset createdAt);
        Task<Setting> UpdateAsync(string keyid, Setting copy, System.DateTimeOffset updatedAt);
        Task<Setting> RemoveAsync(string keyid);
    }
}
