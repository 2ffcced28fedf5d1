/*
 * Declares local storage access for FileSyncOperation items keyed by a blob id and not built on
 * ITableRepository: listings by creation date or priority within a CloudOperationType, a listing
 * before an opened-at date, a per-type count, and async get, add, update, deleted-flag setter and
 * remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;

namespace sync_shared.Domain.Repositories
{
    public interface IFileSyncOperationRepository
    {
        IEnumerable<FileSyncOperation> ListOrderedByCreationDate(int index, int range, CloudOperationType cloudop, bool ascendant = false);
        /// <summary>
        /// The CloudOperationType argument is required and sits before the optional ascendant flag.
        /// </summary>
        IEnumerable<FileSyncOperation> ListOrderedByPriority(int index, int range, CloudOperationType cloudop, bool ascendant = false);
        /// <summary>
        /// Takes a range but no index, so this listing has no start position; deleted and ascendant
        /// both default to false.
        /// </summary>
        IEnumerable<FileSyncOperation> ListOrderedBeforeOpenedAt(DateTimeOffset openedAt, int range, bool deleted = false, bool ascendant = false);

        /// <summary>
        /// Counts for one CloudOperationType; deleted defaults to false.
        /// </summary>
        int BlobCount(CloudOperationType cloudop, bool deleted = false);

        Task<FileSyncOperation> GetByIdAsync(string blobid);

        /// <summary>
        /// The blob id is passed separately from the item, and only a creation timestamp is taken.
        /// </summary>
        Task<FileSyncOperation> AddAsync(string blobid, FileSyncOperation item, DateTimeOffset createdAt);
        Task<FileSyncOperation> UpdateAsync(string blobid, FileSyncOperation copy, DateTimeOffset updatedAt);
        Task<FileSyncOperation> SetDeletedAsync(string blobid, bool value);
        Task<FileSyncOperation> RemoveAsync(string blobid);
    }
}
