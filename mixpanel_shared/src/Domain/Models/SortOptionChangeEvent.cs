/*
 * Payload with the chosen sort option for sort_option_change events.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class SortOptionChangeEvent : BaseEvent
    {
        public string SortOption { get; set; }
    }
}
