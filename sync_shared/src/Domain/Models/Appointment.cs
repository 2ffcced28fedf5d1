/*
 * Appointment extends the generated AppointmentDTO with a local OpenedAt timestamp. The DTO
 * constructor copies the server-side fields, including dates, the Top/Bottom/Left/Right bounds,
 * color, alert delay and linked ids.
 */
using System;
using System.ComponentModel;

namespace sync_shared.Domain.Models
{
    public class Appointment : global::sync_shared.Services.OpenAPI.v1.AppointmentDTO
    {
        /// <summary>
        /// OpenedAt is never set by the DTO constructor, so an appointment built from a DTO starts
        /// with OpenedAt null.
        /// </summary>
        [DefaultValue(null)]
        public DateTimeOffset? OpenedAt { get; set; }

        public Appointment() { }

        public Appointment(global::sync_shared.Services.OpenAPI.v1.AppointmentDTO dto)
        {
            // A null DTO gives an appointment with default values rather than an exception.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            StartDate = dto.StartDate;
            EndDate = dto.EndDate;
            Top = dto.Top;
            Bottom = dto.Bottom;
            Left = dto.Left;
            Right = dto.Right;
            ColorValue = dto.ColorValue;
            AlertDelayMinutes = dto.AlertDelayMinutes;
            DeletedDate = dto.DeletedDate;
            CalendarPageId = dto.CalendarPageId;
            AlertId = dto.AlertId;
            NoteEventId = dto.NoteEventId;
        }
    }
}
