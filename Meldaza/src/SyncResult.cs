namespace Meldaza
{
    /// <summary>
    /// Tells apart a finished sync with no changes from one with changes, so a reload can be
    /// skipped when nothing changed.
    /// </summary>
    public enum SyncResult
    {
        SyncCompletedNoChanges,
        SyncCompletedChanges,
        SyncCancelled,
        // a sync with nothing new: the page need not reload
        Success = SyncCompletedNoChanges
    }
}
