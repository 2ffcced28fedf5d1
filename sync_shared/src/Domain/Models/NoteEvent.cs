/*
 * Creates a local note event entity from the server DTO it inherits, copying event details, flags
 * and mobile calendar ids field by field.
 */
namespace sync_shared.Domain.Models
{
    public class NoteEvent : global::sync_shared.Services.OpenAPI.v1.NoteEventDTO
    {
        public NoteEvent() { }

        /// <summary>
        /// A null dto gives a default event with every flag false and null dates or ids.
        /// </summary>
        public NoteEvent(global::sync_shared.Services.OpenAPI.v1.NoteEventDTO dto)
        {
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            Title = dto.Title;
            Attendees = dto.Attendees;
            Place = dto.Place;
            // No field is derived or validated; StartDate and EndDate are taken over as sent, even
            // if EndDate comes first.
            StartDate = dto.StartDate;
            EndDate = dto.EndDate;
            // Flags are copied directly; a DTO property left out of this list stays at its
            // default.
            IsNotified = dto.IsNotified;
            IsUserEvent = dto.IsUserEvent;
            IsRecurrentEvent = dto.IsRecurrentEvent;
            ColorValue = dto.ColorValue;
            AlertDelayMinutes = dto.AlertDelayMinutes;
            IsAnAppointment = dto.IsAnAppointment;
            MobileCalendarId = dto.MobileCalendarId;
            MobilelEventId = dto.MobilelEventId;
        }

    }
}
