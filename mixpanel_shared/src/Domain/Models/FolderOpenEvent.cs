/*
 * Payload with the product type for folder_open events.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class FolderOpenEvent : BaseEvent
    {
        public string ProductType { get; set; }
    }
}
