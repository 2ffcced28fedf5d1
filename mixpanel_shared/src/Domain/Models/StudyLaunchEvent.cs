/*
 * study_launch payload: a Continue flag and a score, same shape as quiz_launch.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class StudyLaunchEvent :BaseEvent
    {
        public bool Continue { get; set; }
        public int Score { get; set; }
    }
}
