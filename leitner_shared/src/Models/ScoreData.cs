namespace leitner_shared
{
    /// <summary>
    /// One day of the session tracker, with the calendar values the progression charts group on.
    /// </summary>
    public class ScoreData
    {
        public int DayOfWeek { get; set; }
        public int DayOfYear { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public int WeekNumber { get; set; }
        public int Score { get; set; }
    }
}
