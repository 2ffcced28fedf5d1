namespace sync_shared.Domain.Models.Attributes
{
    /// <summary>
    /// Stored as an int. Reordering the members changes the meaning of values already saved.
    /// </summary>
    public enum CloudErrorType
    {
        CLOUD_NO_ERROR,
        CLOUD_UPLOAD_ERROR,
        CLOUD_DOWNLOAD_ERROR,
        CLOUD_NO_BLOB,
        CLOUD_NO_FILE,
        None = CLOUD_NO_ERROR
    }

    /// <summary>
    /// Stored as an int, so new members belong at the end only.
    /// </summary>
    public enum CloudOperationType
    {
        CLOUD_UNKNOW,
        CLOUD_DOWNLOAD,
        CLOUD_UPLOAD,
        CLOUD_DONE,
        None = CLOUD_UNKNOW
    }
}
