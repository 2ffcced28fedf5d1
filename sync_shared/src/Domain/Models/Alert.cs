/*
 * Alert extends the generated AlertDTO. Its second constructor copies the DTO's identity,
 * timestamps, title, page type, alarm timing and image reference onto a new instance.
 */
namespace sync_shared.Domain.Models
{
    public class Alert : global::sync_shared.Services.OpenAPI.v1.AlertDTO
    {
        public Alert() { }

        public Alert(global::sync_shared.Services.OpenAPI.v1.AlertDTO dto)
        {
            // With a null DTO the constructor returns early, leaving all properties at their
            // defaults.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            Title = dto.Title;
            PageType = dto.PageType;
            AlarmDate = dto.AlarmDate;
            AlertDelayMinutes = dto.AlertDelayMinutes;
            BlobImageId = dto.BlobImageId;
        }
    }
}
