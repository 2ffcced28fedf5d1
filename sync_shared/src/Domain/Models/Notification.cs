/*
 * Builds a local notification entity from the server DTO it inherits, copying each property field
 * by field.
 */
namespace sync_shared.Domain.Models
{
    public class Notification : global::sync_shared.Services.OpenAPI.v1.NotificationDTO
    {
        public Notification() { }

        /// <summary>
        /// A null dto returns an empty notification with default ids.
        /// </summary>
        public Notification(global::sync_shared.Services.OpenAPI.v1.NotificationDTO dto)
        {
            if (dto == null)
            {
                return;
            }

            // Values are taken over as sent; ContactId and SharingDocumentId are not checked
            // against IsNewContact or IsSharingDocument.
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            IsSharingDocument = dto.IsSharingDocument;
            TableType = dto.TableType;
            IsNewContact = dto.IsNewContact;
            ContactId = dto.ContactId;
            PseudoName = dto.PseudoName;
            SharingDocumentId = dto.SharingDocumentId;
        }
    }
}
