/*
 * CalendarPage extends CalendarPageDTO with a local OpenedAt timestamp. The DTO constructor copies
 * the page's date range, orientation, size, paper and page ids, month, deletion date, and its
 * calendar, alert and image references.
 */
using System;
using System.ComponentModel;

namespace sync_shared.Domain.Models
{
    public class CalendarPage : global::sync_shared.Services.OpenAPI.v1.CalendarPageDTO
    {
        /// <summary>
        /// OpenedAt is not part of the DTO copy below, so it is null for any page built from a DTO.
        /// </summary>
        [DefaultValue(null)]
        public DateTimeOffset? OpenedAt { get; set; }

        public CalendarPage() { }

        public CalendarPage(global::sync_shared.Services.OpenAPI.v1.CalendarPageDTO dto)
        {
            // A null DTO produces a page with default values.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            StartDateRange = dto.StartDateRange;
            EndDateRange = dto.EndDateRange;
            LandscapeMode = dto.LandscapeMode;
            Height = dto.Height;
            Width = dto.Width;
            PaperId = dto.PaperId;
            PageId = dto.PageId;
            PageMonth = dto.PageMonth;
            DeletedDate = dto.DeletedDate;
            CalendarId = dto.CalendarId;
            AlertId = dto.AlertId;
            BlobImageId = dto.BlobImageId;
        }
    }
}
