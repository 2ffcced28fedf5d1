/*
 * Payload with the product type for item_rename events.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ItemRenameEvent : BaseEvent
    {
        public string ProductType { get; set; }
    }
}
