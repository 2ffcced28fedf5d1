/*
 * Event payload holding a single product type string, timestamped through BaseEvent.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ItemMove : BaseEvent
    {
        public string ProductType { get; set; }
    }
}
