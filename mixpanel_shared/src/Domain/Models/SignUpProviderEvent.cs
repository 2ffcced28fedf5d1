/*
 * Auth provider payload, shared by signup_start and signup_complete events.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class SignUpProviderEvent: BaseEvent
    {
        public string AuthProvider { get; set; }
    }
}
