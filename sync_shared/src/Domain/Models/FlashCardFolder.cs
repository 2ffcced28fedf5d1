/*
 * Builds a local flash card folder entity from the server DTO it derives from, copying folder data
 * and the stored session state field by field.
 */
namespace sync_shared.Domain.Models
{
    public class FlashCardFolder : global::sync_shared.Services.OpenAPI.v1.FlashCardFolderDTO
    {
        public FlashCardFolder() { }

        /// <summary>
        /// A null dto yields a default folder, so session counters read zero and SessionTrackerJson
        /// is null.
        /// </summary>
        public FlashCardFolder(global::sync_shared.Services.OpenAPI.v1.FlashCardFolderDTO dto)
        {
            if (dto == null)
            {
                return;
            }
            // Only the listed properties are copied; any other DTO property keeps its default, so
            // a new DTO field needs an assignment here.
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            Title = dto.Title;
            ColorValue = dto.ColorValue;
            FlashCardsCount = dto.FlashCardsCount;
            Revised = dto.Revised;
            NotRevised = dto.NotRevised;
            DeletedDate = dto.DeletedDate;
            ParentFolderId = dto.ParentFolderId;
            AlertId = dto.AlertId;
            NoteEventId = dto.NoteEventId;
            // The session fields are copied independently; nothing here checks that
            // SessionCurrentCount stays within SessionMaxCard.
            SessionIndex = dto.SessionIndex;
            SessionAt = dto.SessionAt;
            SessionScore = dto.SessionScore;
            SessionFullyLearnt = dto.SessionFullyLearnt;
            SessionCurrentCount = dto.SessionCurrentCount;
            SessionMaxCard = dto.SessionMaxCard;
            SessionTrackerJson = dto.SessionTrackerJson;
            SessionCurrentLearnt = dto.SessionCurrentLearnt;
        }
    }
}
