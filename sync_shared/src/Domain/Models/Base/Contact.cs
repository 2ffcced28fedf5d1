/*
 * Contact is a locally stored contact record keyed by ContactId. It carries cloud-sync
 * bookkeeping: the pending cloud operation, an error state, a soft-delete flag and a priority. The
 * copy constructor lets callers clone an existing record field by field.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Services.OpenAPI.v1;

namespace sync_shared.Domain.Models.Base
{
    public class Contact
    {
        /// <summary>
        /// ContactId is the required primary key and is limited to 36 characters.
        /// </summary>
        [Required]
        [StringLength(36)]
        [Key]
        public string ContactId { get; set; }

        [Required]
        public DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// UpdatedAt is nullable, so a contact that was never updated keeps null here rather than a
        /// placeholder date.
        /// </summary>
        [DefaultValue(null)]
        public DateTimeOffset? UpdatedAt { get; set; }

        /// <summary>
        /// indicates that is the local account
        /// </summary>
        [DefaultValue(false)]
        public bool IsUser { get; set; }

        [MaxLength(50)]
        public string PseudoName { get; set; }

        [Required]
        public BlobImageType BlobType { get; set; }

        /// <summary>
        /// A new contact starts with no pending cloud operation. CloudOpType tracks which operation
        /// still has to be sent.
        /// </summary>
        [DefaultValue(CloudOperationType.None)]
        public CloudOperationType CloudOpType { get; set; }

        /// <summary>
        /// Deleted marks removal without dropping the row, so the deletion can still be carried to
        /// the cloud.
        /// </summary>
        [DefaultValue(false)]
        public bool Deleted { get; set; }

        [DefaultValue(0)]
        public int Priority { get; set; }


        [DefaultValue(CloudErrorType.None)]
        public CloudErrorType CloudErrType { get; set; }


        public Contact() { }
        /// <summary>
        /// Copies all ten properties from the source contact. A null source returns early, leaving
        /// the new contact at its defaults.
        /// </summary>
        public Contact(Contact dto)
        {
            if (dto == null)
            {
                return;
            }
            ContactId = dto.ContactId;
            CreatedAt = dto.CreatedAt;
            UpdatedAt = dto.UpdatedAt;
            IsUser = dto.IsUser;
            PseudoName = dto.PseudoName;
            BlobType = dto.BlobType;
            CloudOpType = dto.CloudOpType;
            Deleted = dto.Deleted;
            Priority = dto.Priority;
            CloudErrType = dto.CloudErrType;
        }
    }
}
