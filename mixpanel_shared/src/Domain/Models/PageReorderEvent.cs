/*
 * page_reorder payload with Note and IndexCard flags from the caller.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class PageReorderEvent :BaseEvent
    {
        public bool Note { get; set; }
        public bool IndexCard { get; set; }
    }
}
