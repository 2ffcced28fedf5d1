namespace sync_shared.Domain.Models.Attributes
{
    /// <summary>
    /// The first member, BLOB_UNKOWN, is the value 0 and is what an unset field holds.
    /// </summary>
    public enum BlobImageType
    {
        BLOB_UNKOWN,
        BLOB_JPG,
        BLOB_PNG
    }
}
