/*
 * scan_complete payload: product type and number of pages scanned.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ScanCompleteEvent : BaseEvent
    {
        public string ProductType { get; set; }
        public int NbOfPages { get; set; }
    }
}
