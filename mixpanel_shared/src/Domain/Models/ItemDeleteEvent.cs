using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    /// <summary>
    /// Payload for "item_delete": the category the item was deleted from and its title.
    /// </summary>
    class ItemDeleteEvent : BaseEvent
    {
        public string Category { get; set; }

        public string Title { get; set; }
    }
}
