/*
 * Status and direction codes for cloud sync, with several alias names sharing each underlying
 * value. Because aliases are equal, comparisons across naming styles succeed, but ToString may
 * print any alias of a value and a switch cannot list two aliases of one value.
 */
namespace sync_shared.Domain.Models.Attributes
{
    public enum CloudErrorType
    {
        CLOUD_NO_ERROR,
        CLOUD_UPLOAD_ERROR,
        CLOUD_DOWNLOAD_ERROR,
        CLOUD_NO_BLOB,
        CLOUD_NO_FILE,
        None = CLOUD_NO_ERROR,
        // Names main_shared uses: every success is the same value, as its callers compare them
        Ok = CLOUD_NO_ERROR,
        NoCloudError = CLOUD_NO_ERROR,
        Cloud_Ok = CLOUD_NO_ERROR,
        ER_NONE = CLOUD_NO_ERROR,
        ErrorUploadProblem = CLOUD_UPLOAD_ERROR,
        Cloud_NotFound = CLOUD_NO_BLOB,
        ER_BLOB_NOTEXIST = CLOUD_NO_BLOB,
        ErrorFileNotExit = CLOUD_NO_FILE,
        ER_FILE_NOTEXIST = CLOUD_NO_FILE,
        /// <summary>
        /// Pinned to 5, so the codes after it run from 6 to 10 and none of them equals a success or
        /// an earlier error.
        /// </summary>
        ER_BLOB_EXIST = 5,
        ErrorNoTokenReturn,
        ErrorServerTokenProblem,
        Cloud_Error,
        Cloud_Exception,
        Cloud_Locked
    }

    public enum CloudOperationType
    {
        CLOUD_UNKNOW,
        CLOUD_DOWNLOAD,
        CLOUD_UPLOAD,
        CLOUD_DONE,
        None = CLOUD_UNKNOW,
        // Names main_shared uses: a file to upload, to download, or done
        NO_DATA = CLOUD_UNKNOW,
        TO_SYNC_DOWNLOAD = CLOUD_DOWNLOAD,
        TO_SYNC_UPLOAD = CLOUD_UPLOAD,
        Upload = CLOUD_UPLOAD,
        Create = CLOUD_UPLOAD,
        Pending = CLOUD_UPLOAD,
        TO_SYNC_NONE = CLOUD_DONE,
        Uploaded = CLOUD_DONE,
        Downloaded = CLOUD_DONE
    }
}
