/*
 * reminder_option_change payload: two enable flags and the time-before-reminder value, passed
 * through without conversion.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ReminderOptionChangeEvent: BaseEvent
    {
        public bool RemindersEnabled { get; set; }
        public bool SoundAlertsEnabled { get; set; }
        public int TimeBeforeReminder { get; set; }
    }
}
