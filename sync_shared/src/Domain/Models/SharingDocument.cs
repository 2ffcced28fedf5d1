/*
 * SharingDocument extends SharingDocumentDTO with a local OpenedAt timestamp. The DTO constructor
 * copies the shared item's JSON payload and hash, table type, deletion date, parent, image and
 * contact ids.
 */
using System;
using System.ComponentModel;

namespace sync_shared.Domain.Models
{
    public class SharingDocument : global::sync_shared.Services.OpenAPI.v1.SharingDocumentDTO
    {
        /// <summary>
        /// OpenedAt is not assigned from the DTO, so shared documents built from one start with it
        /// null.
        /// </summary>
        [DefaultValue(null)]
        public DateTimeOffset? OpenedAt { get; set; }

        public SharingDocument() { }

        public SharingDocument(global::sync_shared.Services.OpenAPI.v1.SharingDocumentDTO dto)
        {
            // A null DTO returns early with default values.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            JsonItem = dto.JsonItem;
            HashItem = dto.HashItem;
            TableType = dto.TableType;
            DeletedDate = dto.DeletedDate;
            ParentId = dto.ParentId;
            BlobImageId = dto.BlobImageId;
            ContactId = dto.ContactId;
        }

    }
}
