/*
 * Turns a server flash card page DTO into the local entity that derives from it, assigning each
 * inherited property from the dto.
 */
namespace sync_shared.Domain.Models
{
    public class FlashCardPage : global::sync_shared.Services.OpenAPI.v1.FlashCardPageDTO
    {
        public FlashCardPage() { }

        /// <summary>
        /// Null dto gives a default page; IsBack defaults to false.
        /// </summary>
        public FlashCardPage(global::sync_shared.Services.OpenAPI.v1.FlashCardPageDTO dto)
        {
            if (dto == null)
            {
                return;
            }
            // Fields are copied one to one with no conversion; a DTO property missing from this
            // list stays at its default.
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            IsBack = dto.IsBack;
            LandscapeMode = dto.LandscapeMode;
            Height = dto.Height;
            Width = dto.Width;
            PaperId = dto.PaperId;
            PageId = dto.PageId;
            DeletedDate = dto.DeletedDate;
            FlashCardId = dto.FlashCardId;
            AlertId = dto.AlertId;
            BlobImageId = dto.BlobImageId;
        }
    }
}
