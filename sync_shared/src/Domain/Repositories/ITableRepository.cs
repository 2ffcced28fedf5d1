using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Repositories
{
    /// <summary>
    /// What the table sync needs of a synced table's repository; each table's repository
    /// interface has these members for its own item type.
    /// </summary>
    public interface ITableRepository<T>
    {
        IEnumerable<T> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<string> ListAllIds();
        Task<T> GetByIdAsync(string id);
        Task<T> AddAsync(T copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<T> UpdateAsync(string id, T copy, DateTimeOffset updatedAt);
        Task<T> RemoveAsync(string id);
    }
}
