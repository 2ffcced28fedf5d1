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

        // The same operations under the names the app's event pages use

        /// <summary>
        /// Creates the user's event (the event given takes its id), then links the items attached
        /// to it.
        /// </summary>
        async Task<CalendarEventDTO> CreateAsync(CalendarEventDTO calendarEvent)
        {
            var created = await CreateCalendarEventOfTypeNoteEvent(calendarEvent);
            if (created != null)
            {
                calendarEvent.Id = created.Id;
            }
            if (created != null && calendarEvent.Attachments?.Count > 0)
            {
                await LinkHomeItemToCalendarEvent(calendarEvent.Attachments, created);
            }
            return created;
        }

        /// <summary>
        /// Updates the event; the items attached to it become those of the event given.
        /// </summary>
        async Task<bool> UpdateAsync(CalendarEventDTO calendarEvent)
        {
            var updated = await UpdateCalendarEvent(calendarEvent);
            if (updated && calendarEvent.Attachments != null)
            {
                await LinkHomeItemToCalendarEvent(calendarEvent.Attachments, calendarEvent);
            }
            return updated;
        }

        Task<bool> DeleteAsync(CalendarEventDTO calendarEvent) => RemoveCalendarEventOfTypeNoteEvent(calendarEvent);

        async Task<OperationResultDTO> UpdateMetaData(CalendarEventDTO calendarEvent) => new OperationResultDTO(await UpdateCalendarEvent(calendarEvent));

        /// <summary>
        /// Links the items to an event already past; error is null on success.
        /// </summary>
        async Task<(bool success, string error)> AttachHomeItemsToAPastEvent(string calendarEventId, CalendarType type, IEnumerable<HomeItemDTO> items)
        {
            var calendarEvent = await GetCalendarEvent(calendarEventId, type);
            if (calendarEvent == null)
            {
                return (false, "event not found");
            }
            // Linking replaces the event's links, so the items it has stay in the list
            var attached = await ListOfHomeItemsForAnEvent(calendarEventId, type) ?? Enumerable.Empty<HomeItemDTO>();
            return await LinkHomeItemToCalendarEvent(attached.Concat(items), calendarEvent) ? (true, null) : (false, "link failed");
        }
    }
}
