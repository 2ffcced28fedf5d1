/*
 * item_status_change payload with Note and IndexCard flags from the caller.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ItemStatusChangeEvent : BaseEvent
    {
        public bool Note { get; set; }
        public bool IndexCard { get; set; }
    }
}
