/*
 * Declares the contact store contract: paged listings, lookup by id, and async add, update and
 * remove calls that each return the affected Contact. The listings take an index and a range, and
 * ascendant is false unless the caller passes it.
 */
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface IContactService
    {
        /// <summary>
        /// Unlike ListOrderedByPseudo, this listing also requires a CloudOperationType argument.
        /// </summary>
        IEnumerable<Contact> ListOrderedByCreationDate(int index, int range, CloudOperationType cloudop, bool ascendant = false);
        IEnumerable<Contact> ListOrderedByPseudo(int index, int range, bool ascendant = false);
        /// <summary>
        /// user is false when omitted.
        /// </summary>
        Task<Contact> GetByIdAsync(string contactid, bool user = false);
        Task<Contact> AddAsync(
            string contactid,
            string pseudoname,
            bool isuser,
            CloudOperationType cloudOp,
            BlobImageType blobType,
            int priority);
        /// <summary>
        /// updatedAt is nullable, so callers may pass null.
        /// </summary>
        Task<Contact> UpdateOperationAsync(
            string contactid,
            CloudOperationType cloudOp,
            int priority,
            CloudErrorType error,
            System.DateTimeOffset? updatedAt);
        Task<Contact> UpdatePseudonameAsync(string contactid, string pseudoname);
        Task<Contact> RemoveAsync(string contactid);
    }
}
