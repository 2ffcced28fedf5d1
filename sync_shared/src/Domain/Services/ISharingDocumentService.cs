/*
 * Declares sharing document access built on ISyncService. It offers paged listings by creation or
 * updated date, a listing of parent documents, child listings by parent id and TableTypeDef, a
 * count, and async get, add, update and delete by id.
 */
using sync_shared.Domain.Models;
using sync_shared.Services.OpenAPI.v1;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface ISharingDocumentService : ISyncService
    {
        IEnumerable<SharingDocument> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<SharingDocument> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);

        IEnumerable<SharingDocument> ListParentOrderedByCreationDateDesc(bool trash = false);

        /// <summary>
        /// Takes the same parameters as ListOrderedByParentId, and trash is false when omitted.
        /// </summary>
        IEnumerable<SharingDocument> ListNotOrderedByParentId(string parentId, TableTypeDef type, bool trash = false);

        IEnumerable<SharingDocument> ListOrderedByParentId(string parentId, TableTypeDef type, bool trash = false);

        /// <summary>
        /// Unlike AllCount on the note and flash card services, this takes no trash flag.
        /// </summary>
        int AllCount();

        Task<SharingDocument> GetByIdAsync(string id);

        Task<SharingDocument> AddAsync(SharingDocument item);

        Task<SharingDocument> UpdateAsync(string id, SharingDocument copy);

        Task<SharingDocument> DeleteAsync(string id);

    }
}
