/*
 * Card extends CardDTO with a local OpenedAt timestamp. The DTO constructor copies the card's
 * title, location, page count, color, revision value, deletion date, folder and event links, and
 * annotation flag.
 */
using System;
using System.ComponentModel;

namespace sync_shared.Domain.Models
{
    public class Card : global::sync_shared.Services.OpenAPI.v1.CardDTO
    {
        /// <summary>
        /// OpenedAt stays null on cards created from a DTO because the constructor never assigns
        /// it.
        /// </summary>
        [DefaultValue(null)]
        public DateTimeOffset? OpenedAt { get; set; }

        public Card() { }

        public Card(global::sync_shared.Services.OpenAPI.v1.CardDTO dto)
        {
            // A null DTO returns early, leaving defaults.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            Title = dto.Title;
            GeoLocation = dto.GeoLocation;
            Latitude = dto.Latitude;
            Longitude = dto.Longitude;
            PagesCount = dto.PagesCount;
            ColorValue = dto.ColorValue;
            RevisionValue = dto.RevisionValue;
            DeletedDate = dto.DeletedDate;
            CardFolderId = dto.CardFolderId;
            NoteEventId = dto.NoteEventId;
            HasAnnotation = dto.HasAnnotation;
        }
    }
}
