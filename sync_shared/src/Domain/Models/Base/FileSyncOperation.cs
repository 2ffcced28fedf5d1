/*
 * FileSyncOperation describes the cloud-sync state of one blob. It records its type, when it was
 * created and opened, the pending operation, a deletion flag, a priority and an error state. The
 * copy constructor clones an existing record.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using sync_shared.Domain.Models.Attributes;

namespace sync_shared.Domain.Models.Base
{
    public class FileSyncOperation
    {
        /// <summary>
        /// BlobId is both the required key and the blob's identity, limited to 36 characters, so
        /// each blob has at most one such record.
        /// </summary>
        [Required]
        [StringLength(36)]
        [Key]
        public string BlobId { get; set; }

        [Required]
        public DateTimeOffset CreatedAt { get; set; }

        [DefaultValue(null)]
        public DateTimeOffset OpenedAt { get; set; }

        [Required]
        public BlobImageType BlobType { get; set; }

        [DefaultValue(CloudOperationType.None)]
        public CloudOperationType CloudOpType { get; set; }       //operation type on cloud

        [DefaultValue(false)]
        public bool Deleted { get; set; }

        /// <summary>
        /// Priority defaults to 0.
        /// </summary>
        [DefaultValue(0)]
        public int Priority { get; set; }


        [DefaultValue(CloudErrorType.None)]
        public CloudErrorType CloudErrType { get; set; }      //count retry and error

        public FileSyncOperation() { }
        /// <summary>
        /// Copies all eight properties from the source operation. A null source returns early with
        /// defaults in place.
        /// </summary>
        public FileSyncOperation(FileSyncOperation dto)
        {
            if (dto == null)
            {
                return;
            }
            BlobId = dto.BlobId;
            CreatedAt = dto.CreatedAt;
            OpenedAt = dto.OpenedAt;
            BlobType = dto.BlobType;
            CloudOpType = dto.CloudOpType;
            Deleted = dto.Deleted;
            Priority = dto.Priority;
            CloudErrType = dto.CloudErrType;
        }
    }
}
