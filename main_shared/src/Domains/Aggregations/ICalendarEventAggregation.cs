/*
 * Declares the contract for calendar events. It lists external, appointment, alert and note events
 * within a start and end date, fetches one event by id and CalendarType, updates events, and
 * creates, fetches or removes the NoteEvent tied to a CalendarEventDTO. Every list and lookup
 * returns CalendarEventDTO, so all event sources share one model.
 */
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Calendar;
using main_shared.ModelsDTO.Attributes;
using sync_shared.Domain.Models;

namespace main_shared.Domains.Aggregations;

public interface ICalendarEventAggregation
{
    Task<bool> IsAnyCalendarEventToLink();
    Task<string> GetMobileCalendarId();
    /// <summary>
    /// External events arrive as a caller-supplied list of ExternalEventDTO, unlike the other List
    /// methods, which take only the date range.
    /// </summary>
    Task<IEnumerable<CalendarEventDTO>> ListExternalEvent(IEnumerable<ExternalEventDTO> listEvent, DateTimeOffset startDate, DateTimeOffset endDate);
    Task<IEnumerable<CalendarEventDTO>> ListAppointementEvent(DateTimeOffset startDate, DateTimeOffset endDate);
    Task<IEnumerable<CalendarEventDTO>> ListAlertEvent(DateTimeOffset startDate, DateTimeOffset endDate);
    Task<IEnumerable<CalendarEventDTO>> ListNoteEvent(DateTimeOffset startDate, DateTimeOffset endDate);
    Task<CalendarEventDTO> GetExternalEvent(string calendarEventId, CalendarType type);
    Task<CalendarEventDTO> GetAppointmentEvent(string calendarEventId, CalendarType type);
    Task<CalendarEventDTO> GetNoteEvent(string calendarEventId, CalendarType type);
    Task<bool> UpdateMobileExternalEvent(CalendarEventDTO calendarEvent);
    Task<bool> UpdateAppointmentEvent(CalendarEventDTO calendarEvent);
    Task<bool> UpdateNoteEvent(CalendarEventDTO calendarEvent);
    Task<NoteEvent> CreateNoteEvent(CalendarEventDTO calendarEvent);
    Task<NoteEvent> GetNoteEvent(CalendarEventDTO calendarEvent);
    Task<bool> RemoveNoteEvent(CalendarEventDTO calendarEvent);
}
