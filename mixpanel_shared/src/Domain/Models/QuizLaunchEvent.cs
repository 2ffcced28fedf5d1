/*
 * quiz_launch payload: a Continue flag and a score copied from the caller.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class QuizLaunchEvent : BaseEvent
    {
        public bool Continue { get; set; }
        public int Score { get; set; }
    }
}
