/*
 * delete_account payload: platform handler device details, the email, and as Name the email's text
 * before its first '@'.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class DeleteAccountEvent: BaseEvent
    {
        public string MobilePlaform { get; set; }
        public string MobileModel { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
    }
}
