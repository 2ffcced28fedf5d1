/*
 * Payload naming the event type for the calendar_event_note_open event.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class CalendarEventOpen: BaseEvent
    {
        public string EventType { get; set; }
    }
}
