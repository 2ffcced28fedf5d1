/*
 * Builds a local memo page entity from the server DTO it derives from, by assigning each inherited
 * property from the dto.
 */
namespace sync_shared.Domain.Models
{
    public class MemoPage : global::sync_shared.Services.OpenAPI.v1.MemoPageDTO
    {
        public MemoPage() { }

        /// <summary>
        /// Null dto leaves every field at its default, including latitude and longitude at zero.
        /// </summary>
        public MemoPage(global::sync_shared.Services.OpenAPI.v1.MemoPageDTO dto)
        {
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            GeoLocation = dto.GeoLocation;
            PhoneNumber = dto.PhoneNumber;
            // Coordinates are copied as sent with no range check, so the entity keeps whatever
            // latitude and longitude the dto carried.
            Latitude = dto.Latitude;
            Longitude = dto.Longitude;
            Height = dto.Height;
            Width = dto.Width;
            PaperId = dto.PaperId;
            DeletedDate = dto.DeletedDate;
            OcrPhoneId = dto.OcrPhoneId;
            AlertId = dto.AlertId;
            BlobImageId = dto.BlobImageId;
        }
    }
}
