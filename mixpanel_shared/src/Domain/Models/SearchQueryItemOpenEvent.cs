/*
 * search_query_item_open payload holding the opened item's product type.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class SearchQueryItemOpenEvent : BaseEvent
    {
        public string ProductType { get; set; }
    }
}
