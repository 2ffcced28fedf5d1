/*
 * search_query_complete payload carrying the number of items found.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class SearchQueryCompleteEvent : BaseEvent
    {
        public int NbOfItemFound { get; set; }
    }
}
