/*
 * Payload with the product type for folder_rename events.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class FolderRenameEvent :BaseEvent
    {
        public string ProductType { get; set; }
    }
}
