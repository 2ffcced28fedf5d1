/*
 * Payload counting contacts added, sent as the contact_add event.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ContactAddEvent : BaseEvent
    {
        public int NbOfContact { get; set; }
    }
}
