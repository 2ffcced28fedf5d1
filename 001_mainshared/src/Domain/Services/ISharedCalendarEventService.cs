using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    /// <summary>
    /// Links notes and cards to calendar events and loads events by month.
    /// </summary>
    public interface ISharedCalendarEventService
    {
        Task<bool> IsAnyCalendarEventToLink();
        /// <summary>
        /// modeHomeItem switches the direction in which the link is described.
        /// </summary>
        Task<bool> LinkHomeItemToCalendarEvent(IEnumerable<HomeItemDTO> listHomeItem, CalendarEventDTO calendarEvent, bool modeHomeItem = false);
        /// <summary>
        /// Events for the given year and month come back in order; the reminders flag narrows or
        /// widens which ones are included.
        /// </summary>
        Task<IEnumerable<CalendarEventDTO>> ReloadOfOrderedCalendarEventsForAMonth(int year, int month, bool reminders, CancellationToken token = default);
        Task<CalendarEventDTO> CreateCalendarEventOfTypeNoteEvent(CalendarEventDTO calendarEvent);
        Task<bool> UpdateCalendarEvent(CalendarEventDTO calendarEvent);
        /// <summary>
        /// An event id is only unique within its calendar type, so lookups need both.
        /// </summary>
        Task<CalendarEventDTO> GetCalendarEvent(string calendarEventId, CalendarType type);
        Task<bool> RemoveCalendarEventOfTypeNoteEvent(CalendarEventDTO calendarEvent);
        Task<bool> IsCardOrNoteLinkedToEvent(HomeItemDTO homeItem, CalendarEventDTO calendarEvent);
        Task<IEnumerable<HomeItemDTO>> ListOfLinkableRootHomeItems();
        Task<IEnumerable<HomeItemCountDTO>> ListOfLinkableHomeItemCountPerCategory();
        Task<IEnumerable<HomeItemDTO>> ListOfHomeItemsForAnEvent(string calendarEventId, CalendarType type);
    }
}
