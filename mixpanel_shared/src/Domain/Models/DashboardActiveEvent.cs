/*
 * Payload with the product type for dashboard_active events.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class DashboardActiveEvent: BaseEvent
    {
        public string ProductType { get; set; }
    }
}
