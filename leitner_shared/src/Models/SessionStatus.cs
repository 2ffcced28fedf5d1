namespace leitner_shared
{
    /// <summary>
    /// State of the Leitner revision of a flash-card folder. LeitnerAggregation returns the upper
    /// case names, the revision service switches on the other ones: each pair is one state.
    /// </summary>
    public enum SessionStatus
    {
        START = 0,
        RESUME = 1,
        END_SESSION = 2,
        END = 3,

        FirstTime = START,
        ContinueSession = RESUME,
        NewSession = END_SESSION,
        Completed = END
    }
}
