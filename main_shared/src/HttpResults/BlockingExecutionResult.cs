namespace main_shared.HttpResults
{
    /// <summary>
    /// Outcome of a blocking call made for the UI: only a success carries a usable payload.
    /// </summary>
    public enum BlockingExecutionResult
    {
        Success = 0,
        Failure = 1
    }
}
