/*
 * Product-type payload that AnalyticService sends under both item_open and item_move.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ItemOpen : BaseEvent
    {
        public string ProductType { get; set; }
    }
}
