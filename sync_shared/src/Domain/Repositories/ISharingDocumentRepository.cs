/*
 * Declares the storage contract for SharingDocument records on top of
 * ITableRepository<SharingDocument>. It provides paged listings, a parent-level listing, ordered
 * and unordered listings by parent id filtered by a TableTypeDef, a count, an id listing, and
 * Task-based single-item operations.
 */
using System;

using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models;
using sync_shared.Services.OpenAPI.v1;

namespace sync_shared.Domain.Repositories
{
    public interface ISharingDocumentRepository : ITableRepository<SharingDocument>
    {
        IEnumerable<SharingDocument> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<SharingDocument> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
     
        IEnumerable<SharingDocument> ListParentOrderedByCreationDateDesc(bool trash);
        /// <summary>
        /// The ordered and unordered parent listings take identical parameters; TableTypeDef comes
        /// from the OpenAPI v1 services namespace, so this interface depends on that type.
        /// </summary>
        IEnumerable<SharingDocument> ListNotOrderedByParentId(string parentId, TableTypeDef type, bool trash = false);
        IEnumerable<SharingDocument> ListOrderedByParentId(string parentId, TableTypeDef type, bool trash = false);

        int AllCount(bool trash = false);
        IEnumerable<String> ListAllIds();
        Task<SharingDocument> GetByIdAsync(string id);
        Task<SharingDocument> AddAsync(SharingDocument copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<SharingDocument> UpdateAsync(string id, SharingDocument copy, DateTimeOffset updatedAt);
        Task<SharingDocument> RemoveAsync(string id);
    }
}
