/*
 * FlashCard extends FlashCardDTO with a local OpenedAt timestamp. The DTO constructor copies the
 * card's page count, color, revision value, location, deletion date, folder and event links, and
 * the three session fields SessionBox, SessionSequence and SessionViewed.
 */
using System;
using System.ComponentModel;

namespace sync_shared.Domain.Models
{
    public class FlashCard : global::sync_shared.Services.OpenAPI.v1.FlashCardDTO
    {
        /// <summary>
        /// OpenedAt is not copied from the DTO and so starts null on converted flash cards.
        /// </summary>
        [DefaultValue(null)]
        public DateTimeOffset? OpenedAt { get; set; }


        public FlashCard() { }

        public FlashCard(global::sync_shared.Services.OpenAPI.v1.FlashCardDTO dto)
        {
            // A null DTO returns early, leaving defaults.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            PagesCount = dto.PagesCount;
            ColorValue = dto.ColorValue;
            RevisionValue = dto.RevisionValue;
            GeoLocation = dto.GeoLocation;
            Latitude = dto.Latitude;
            Longitude = dto.Longitude;
            DeletedDate = dto.DeletedDate;
            FlashCardFolderId = dto.FlashCardFolderId;
            NoteEventId = dto.NoteEventId;
            // The three session fields are copied as a group so a converted card keeps its full
            // session position.
            SessionBox = dto.SessionBox;
            SessionSequence = dto.SessionSequence;
            SessionViewed = dto.SessionViewed;
        }
    }
}
