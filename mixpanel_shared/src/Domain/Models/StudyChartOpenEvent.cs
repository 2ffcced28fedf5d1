/*
 * study_chart_open payload; Menu is the caller's menu flag.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class StudyChartOpenEvent :BaseEvent
    {
        public bool Menu { get; set; }
    }
}
