/*
 * Declares the contract for file sync operations keyed by blob id: paged and date-bounded
 * listings, a count, and async calls that add, update, mark deleted or remove an entry and return
 * it. The paged listings and the count take a CloudOperationType argument, and the deleted flag is
 * false when omitted.
 */
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface IFileSyncOperationService
    {
        IEnumerable<FileSyncOperation> ListOrderedByCreationDate(int index, int range, CloudOperationType cloudop, bool ascendant = false);
        IEnumerable<FileSyncOperation> ListOrderedByPriority(int index, int range, CloudOperationType cloudop, bool ascendant = false);
        /// <summary>
        /// Bounded by an openedAt date and a range, with no index argument, unlike the two paged
        /// listings above.
        /// </summary>
        IEnumerable<FileSyncOperation> ListOrderedBeforeOpenedAt(System.DateTimeOffset openedAt, int range, bool deleted = false, bool ascendant = false);
        int BlobCount(CloudOperationType cloudop, bool deleted = false);
        Task<FileSyncOperation> GetAndUpdateByIdAsync(string blobid);
        Task<FileSyncOperation> GetByIdAsync(string blobid);
        Task<FileSyncOperation> AddAsync(string blobid, CloudOperationType cloudOp, BlobImageType blobType, int priority = 0);
        /// <summary>
        /// error is CloudErrorType.None when omitted, so callers may leave it out.
        /// </summary>
        Task<FileSyncOperation> UpdateOperationAsync(
            string blobid,
            CloudOperationType cloudOp,
            int priority,
            CloudErrorType error = CloudErrorType.None);
        Task<FileSyncOperation> SetDeletedAsync(string blobid, bool value);
        Task<FileSyncOperation> RemoveAsync(string blobid);
    }
}
