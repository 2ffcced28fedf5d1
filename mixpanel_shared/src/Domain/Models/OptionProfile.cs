/*
 * People properties for profile options, holding labels like Student or Unknown.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class OptionProfile
    {
        public string UserProfile { get; set; }
        public string UserProfileAge { get; set; }
        public string UserProfileJob { get; set; }
    }
}
