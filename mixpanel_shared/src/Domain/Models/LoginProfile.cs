/*
 * People properties set on account connection, without Time; AuthProvider arrives upper-cased and
 * Name is the email's text before '@'.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class LoginProfile
    {
        public string MobilePlatform { get; set; }
        public string MobileModel { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
        public string AuthProvider { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
