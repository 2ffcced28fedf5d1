/*
 * folder_create payload; HomeView receives the caller's rootfolder argument.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class FolderCreateEvent : BaseEvent
    {
        public string ProductType { get; set; }
        public bool HomeView { get; set; }
    }
}
