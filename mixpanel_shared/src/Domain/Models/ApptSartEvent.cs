/*
 * Device details plus a Connected flag for app_start; AnalyticService fills the strings from the
 * platform handler's mobile version.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ApptSartEvent: BaseEvent
    {
        public string MobilePlatform { get; set; }
        public string MobileModel { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
        public bool Connected { get; set; }
    }
}
