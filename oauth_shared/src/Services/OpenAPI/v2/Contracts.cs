namespace oauth_shared.Services.OpenAPI.v2
{
    // Note the spelling: BackUpEmail in BackUpDTO and BackUpCodeDTO, BackupEmail in NewBackUpDTO
    // and ExchangeEmailDTO.
    public partial class BackUpDTO
    {
        public string BackUpEmail { get; set; }
    }

    public partial class BackUpCodeDTO
    {
        public string PrimaryEmail { get; set; }
        public string BackUpEmail { get; set; }
        public string Code { get; set; }
    }

    public partial class NewBackUpDTO
    {
        public string PrimaryEmail { get; set; }
        public string BackupEmail { get; set; }
        public string Password { get; set; }
    }

    public partial class ExchangeEmailDTO
    {
        public string PrimaryEmail { get; set; }
        public string BackupEmail { get; set; }
    }

    public partial class BackUpStatusDTO
    {
        public BackUpStatusType BackUpStatus { get; set; }
    }

    public partial class CreationBackUpStatusDTO
    {
        public CreationBackUpStatusType CreationStatus { get; set; }
    }

    public partial class SendBackUpCodeStatusDTO
    {
        public BackUpCodeStatusType CodeStatus { get; set; }
    }

    public partial class ActivationBackUpStatusDTO
    {
        public ActivationBackUpStatusType ActivationStatus { get; set; }
    }

    public partial class ExchangeBackUpStatusDTO
    {
        public ExchangeBackUpStatusType ExchangeBackUpStatus { get; set; }
    }

    public partial class DeletionBackUpStatusDTO
    {
        public DeletionBackUpStatusType DeletionStatus { get; set; }
    }

    public partial class EmailAddressStatusDTO
    {
        public EmailAddressStatusType EmailAddressStatus { get; set; }
    }

    // Each status holds the values the callers test, plus the success answer where the callers
    // only name the failure.
    public enum BackUpStatusType
    {
        USER_BACKUP_NOT_EXISTS = 0,
        USER_BACKUP_NOT_ACTIVATED = 1,
        USER_BACKUP_ACTIVATED = 2,
    }

    public enum CreationBackUpStatusType
    {
        CREATION_FAILURE = 0,
        CREATION_SUCCESS = 1,
    }

    public enum ActivationBackUpStatusType
    {
        ACTIVATION_FAILURE = 0,
        ACTIVATION_SUCCESS = 1,
    }

    /// <summary>
    /// CodeActive: a code was sent; CodeIsNotExpired: the last one still holds.
    /// </summary>
    public enum BackUpCodeStatusType
    {
        FAILURE_CODE = 0,
        Ok = 1,
        CodeActive = 2,
        CodeIsNotExpired = 3,
    }

    public enum ExchangeBackUpStatusType
    {
        EXCHANGE_FAILURE = 0,
        SUCCESS_EXCHANGED_INFO = 1,
        Updated = 2,
    }

    public enum DeletionBackUpStatusType
    {
        DELETION_FAILURE = 0,
        Success = 1,
    }

    /// <summary>
    /// Numbered as v1's EmailAddressStatusType: the backup service casts one to the other.
    /// </summary>
    public enum EmailAddressStatusType
    {
        None = 0,
        FAILED = 1,
        VALID = 2,
    }
}
