/*
 * Carries the five account preference toggles sent as the account_prefrence_change event;
 * AnalyticService copies each flag straight from its arguments.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class AccountPreferenceChangeEvent: BaseEvent
    {
        public bool SyncCalendarEnabled { get; set; }
        public bool RemindMeToScanEnabled { get; set; }
        public bool NoteFilingEnabled { get; set; }
        public bool IndexCardFilingEnabled { get; set; }
        public bool FlahscardFilingEnabled { get; set; }
    }
}
