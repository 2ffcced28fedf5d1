/*
 * Note extends NoteDTO with a local OpenedAt timestamp. The DTO constructor copies the note's
 * title, location, page count, color, revision value, deletion date, folder and event links, OCR
 * title and date ids, and annotation flag.
 */
using System;
using System.ComponentModel;

namespace sync_shared.Domain.Models
{
    public class Note : global::sync_shared.Services.OpenAPI.v1.NoteDTO
    {
        /// <summary>
        /// OpenedAt is never set from the DTO, so it is null on notes built by the constructor
        /// below.
        /// </summary>
        [DefaultValue(null)]
        public DateTimeOffset? OpenedAt { get; set; }

        public Note() { }

        public Note(global::sync_shared.Services.OpenAPI.v1.NoteDTO dto)
        {
            // A null DTO leaves the note at its defaults rather than throwing.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            Title = dto.Title;
            GeoLocation = dto.GeoLocation;
            PagesCount = dto.PagesCount;
            ColorValue = dto.ColorValue;
            RevisionValue = dto.RevisionValue;
            Latitude = dto.Latitude;
            Longitude = dto.Longitude;
            DeletedDate = dto.DeletedDate;
            NoteFolderId = dto.NoteFolderId;
            NoteEventId = dto.NoteEventId;
            OcrTitleId = dto.OcrTitleId;
            OcrDateId = dto.OcrDateId;
            HasAnnotation = dto.HasAnnotation;
        }
    }
}
