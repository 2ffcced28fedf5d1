/*
 * Builds a local card folder entity from the server DTO it derives from, by assigning each
 * inherited property from the given dto.
 */
namespace sync_shared.Domain.Models
{
    public class CardFolder : global::sync_shared.Services.OpenAPI.v1.CardFolderDTO
    {
        public CardFolder() { }

        /// <summary>
        /// Null dto gives an all-default folder. TrackerJson is copied as a string, not parsed.
        /// </summary>
        public CardFolder(global::sync_shared.Services.OpenAPI.v1.CardFolderDTO dto)
        {
            if (dto == null)
            {
                return;
            }
            // A DTO property with no assignment here keeps its default, so a field added to the
            // DTO must also be copied here.
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            Title = dto.Title;
            ColorValue = dto.ColorValue;
            CardsCount = dto.CardsCount;
            // The revision counters are copied independently; nothing here checks that they add up
            // to CardsCount.
            Revised = dto.Revised;
            OnRevised = dto.OnRevised;
            NotRevised = dto.NotRevised;
            NotActivated = dto.NotActivated;
            DeletedDate = dto.DeletedDate;
            ParentFolderId = dto.ParentFolderId;
            NoteEventId = dto.NoteEventId;
            TrackerJson = dto.TrackerJson;
        }
    }
}
