/*
 * Creates a local global notification entity from the server DTO it inherits, copying text,
 * profile options and dates field by field.
 */
namespace sync_shared.Domain.Models
{
    public class GlobalNotification : global::sync_shared.Services.OpenAPI.v1.GlobalNotificationDTO
    {
        public GlobalNotification() { }

        /// <summary>
        /// A null dto returns an empty notification; locale and expiry are copied unchecked.
        /// </summary>
        public GlobalNotification(global::sync_shared.Services.OpenAPI.v1.GlobalNotificationDTO dto)
        {
            if (dto == null)
            {
                return;
            }
            // Each value is taken over one to one; a field not assigned here, such as a new DTO
            // property, remains at its default.
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            Title = dto.Title;
            Sentence = dto.Sentence;
            Locale = dto.Locale;
            ArticleDate = dto.ArticleDate;
            ExpirationDate = dto.ExpirationDate;
            LinkUrl = dto.LinkUrl;
            ProfileOption = dto.ProfileOption;
            ProfileAgeOption = dto.ProfileAgeOption;
            ProfileProOption = dto.ProfileProOption;
            BlobThumbnailId = dto.BlobThumbnailId;
        }
    }
}
