/*
 * inapp_item_share payload: the home item type and counts of contacts and pages, copied from the
 * caller.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class InAppItemShareEvent : BaseEvent
    {
        public string HomeItemType { get; set; }
        public int NbOfContact { get; set; }
        public int NbOfPage { get; set; }
    }
}
