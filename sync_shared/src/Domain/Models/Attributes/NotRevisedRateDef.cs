namespace sync_shared.Domain.Models.Attributes
{
    /// <summary>
    /// Starting value of a folder's not-revised count; Null means no item counted yet.
    /// </summary>
    public enum NotRevisedRateDef
    {
        Null = 0
    }
}
