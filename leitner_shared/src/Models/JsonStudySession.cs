using System.Collections.Generic;

namespace leitner_shared
{
    /// <summary>
    /// Daily score history of a flash-card folder, kept as JSON in SessionTrackerJson: the last
    /// value is the score of "date" (d-M-yyyy), each earlier value one day before, 35 at most.
    /// </summary>
    public class JsonStudySession
    {
        public string date { get; set; }
        public List<int> vals { get; set; }
    }
}
