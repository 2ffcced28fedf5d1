/*
 * page_edit payload; IsNote is copied from the caller's isnote flag.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class PageEditEvent:BaseEvent
    {
        public bool IsNote { get; set; }
    }
}
