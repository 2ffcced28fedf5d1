using System;
using System.Collections.Generic;

namespace oauth_shared.Services.OpenAPI.v1
{
    public partial class EmailDTO
    {
        public string Email { get; set; }
    }

    public partial class NewAccountDTO
    {
        public string Email { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// CguValidated and the two opt-ins are the consents given when the account is created.
        /// </summary>
        public bool CguValidated { get; set; }
        public string Locale { get; set; }
        public bool OptInEmailApp { get; set; }
        public bool OptInEmailProduct { get; set; }
    }

    public partial class NewCodeDTO
    {
        public string Email { get; set; }
        public CodeType CodeType { get; set; }
    }

    public partial class CodeDTO
    {
        public string Email { get; set; }
        public string Code { get; set; }
        public CodeType CodeType { get; set; }
    }

    public partial class NewPasswordDTO
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }

    public partial class NewRGDPDTO
    {
        /// <summary>
        /// These carry the same consent fields as NewAccountDTO, for an account that already
        /// exists.
        /// </summary>
        public string Email { get; set; }
        public bool CguValidated { get; set; }
        public bool OptInEmailApp { get; set; }
        public bool OptInEmailProduct { get; set; }
    }

    public partial class AccountStatusDTO
    {
        public AccountStatusType AccountStatus { get; set; }
    }

    public partial class ActivationAccountStatusDTO
    {
        public ActivationAccountStatusType ActivationStatus { get; set; }
    }

    public partial class PasswordRecoverStatusDTO
    {
        public PasswordRecoverStatusType PasswordRecoverStatus { get; set; }
    }

    public partial class DeleteRecoveryStatusDTO
    {
        public DeleteRecoverStatusType DeleteRecoverStatus { get; set; }
    }

    public partial class PasswordChangeStatusDTO
    {
        public PasswordChangeStatusType PasswordChangeStatus { get; set; }
    }

    public partial class SendCodeStatusDTO
    {
        public CodeStatusType CodeStatus { get; set; }
    }

    public partial class DeletionAccountStatusDTO
    {
        public DeletionAccountStatusType DeletionStatus { get; set; }
    }

    public partial class EmailAddressStatusDTO
    {
        public EmailAddressStatusType EmailAddressStatus { get; set; }
    }

    /// <summary>
    /// RgdpAt is null until the user has consented; CguVersion is the version consented to.
    /// </summary>
    public partial class RGDPStatusDTO
    {
        public DateTimeOffset? RgdpAt { get; set; }
        public int? CguVersion { get; set; }
        public bool OptInEmailApp { get; set; }
        public bool OptInEmailProduct { get; set; }
    }

    /// <summary>
    /// ExternalProviders holds "MELDAZA", "GOOGLE" and/or "FACEBOOK".
    /// </summary>
    public partial class AccountOptionsStatusDTO
    {
        public string BackupEmail { get; set; }
        public List<string> ExternalProviders { get; set; }
    }

    // Each status holds the values the callers test, plus the success answer where the callers
    // only name the failure.
    public enum AccountStatusType
    {
        /// <summary>
        /// Zero is the enum default, so a status absent from a response reads as None.
        /// </summary>
        None = 0,
        Created = 1,
        Activated = 2,
        PasswordRecoverActivated = 3,
    }

    public enum ActivationAccountStatusType
    {
        None = 0,
        Activated = 1,
    }

    public enum PasswordRecoverStatusType
    {
        None = 0,
        Activated = 1,
    }

    public enum DeleteRecoverStatusType
    {
        None = 0,
        Activated = 1,
    }

    public enum PasswordChangeStatusType
    {
        None = 0,
        Changed = 1,
    }

    public enum DeletionAccountStatusType
    {
        None = 0,
        Deleted = 1,
    }

    public enum CodeType
    {
        /// <summary>
        /// NewCodeDTO asks for a code of this type, and CodeDTO sends the code back with the same
        /// type.
        /// </summary>
        Activation = 0,
        PasswordRecovery = 1,
        DeleteAccount = 2,
    }

    /// <summary>
    /// CodeActive: a code was sent. The others tell why none was.
    /// </summary>
    public enum CodeStatusType
    {
        None = 0,
        CodeActive = 1,
        /// <summary>
        /// A new code was asked for before the cool-down after the previous one had passed.
        /// </summary>
        TimeAfterGenerationLessThanCoolDown = 2,
        AlreadyRecovered = 3,
        EmailNotConfirmed = 4,
        AlreadyActivated = 5,
        AccountIsDeleted = 6,
    }

    /// <summary>
    /// Numbered as v2's EmailAddressStatusType: the backup service casts one to the other.
    /// </summary>
    public enum EmailAddressStatusType
    {
        None = 0,
        FAILED = 1,
        VALID = 2,
    }
}
