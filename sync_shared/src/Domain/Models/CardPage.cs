/*
 * CardPage extends CardPageDTO and copies from a DTO the page's sort order, orientation, size,
 * paper and page ids, deletion date, parent card, alert and blob references.
 */
namespace sync_shared.Domain.Models
{
    /// <summary>
    /// Unlike Card, CardPage adds no OpenedAt field.
    /// </summary>
    public class CardPage : global::sync_shared.Services.OpenAPI.v1.CardPageDTO
    {
        public CardPage() { }

        public CardPage(global::sync_shared.Services.OpenAPI.v1.CardPageDTO dto)
        {
            // A null DTO leaves the page at its defaults.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            SortOrder = dto.SortOrder;
            LandscapeMode = dto.LandscapeMode;
            Height = dto.Height;
            Width = dto.Width;
            PaperId = dto.PaperId;
            PageId = dto.PageId;
            DeletedDate = dto.DeletedDate;
            CardId = dto.CardId;
            AlertId = dto.AlertId;
            BlobImageId = dto.BlobImageId;
            BlobLayerId = dto.BlobLayerId;
            // BlobLayerUpdatedAt is copied together with BlobLayerId, so the layer reference and
            // its timestamp stay paired.
            BlobLayerUpdatedAt = dto.BlobLayerUpdatedAt;
        }
    }
}
