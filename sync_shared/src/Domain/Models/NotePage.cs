/*
 * Converts a server note page DTO into the local entity that derives from it, by copying each
 * inherited property from the dto.
 */
namespace sync_shared.Domain.Models
{
    public class NotePage : global::sync_shared.Services.OpenAPI.v1.NotePageDTO
    {
        public NotePage() { }

        /// <summary>
        /// Null dto gives a default page; BlobLayerUpdatedAt travels with BlobLayerId.
        /// </summary>
        public NotePage(global::sync_shared.Services.OpenAPI.v1.NotePageDTO dto)
        {
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            // SortOrder is taken as sent; nothing here reorders pages or checks for duplicate
            // values within a note.
            SortOrder = dto.SortOrder;
            LandscapeMode = dto.LandscapeMode;
            Height = dto.Height;
            Width = dto.Width;
            PaperId = dto.PaperId;
            PageId = dto.PageId;
            DeletedDate = dto.DeletedDate;
            // NoteId is copied unchanged and is not checked against any loaded note.
            NoteId = dto.NoteId;
            AlertId = dto.AlertId;
            BlobImageId = dto.BlobImageId;
            BlobLayerId = dto.BlobLayerId;
            BlobLayerUpdatedAt = dto.BlobLayerUpdatedAt;
        }
    }
}
