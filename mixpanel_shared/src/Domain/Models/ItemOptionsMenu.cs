/*
 * Payload with the product type for item_options_menu events.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ItemOptionsMenu : BaseEvent
    {
        public string ProductType { get; set; }
    }
}
