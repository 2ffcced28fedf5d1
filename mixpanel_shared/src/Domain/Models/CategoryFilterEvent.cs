/*
 * Payload with the chosen category name for category_filter events.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class CategoryFilterEvent :BaseEvent
    {
        public string CategoryName { get; set; }

    }
}
