namespace leitner_shared
{
    /// <summary>
    /// Quiz state of a flash card, stored as its RevisionValue: 0 is counted as not revised and 3
    /// as revised by the folder counters.
    /// </summary>
    public enum StudyResult
    {
        NotRevised = 0,
        BadAnswer = 1,
        Revised = 3
    }
}
