/*
 * Wraps the v1 account status DTOs in result objects that hold either a returned item or a
 * described failure. Each class has two constructors. The item constructor marks success through
 * BaseResponse and leaves every flag false. The message constructor marks failure and sets each
 * boolean flag when the message contains a fixed phrase. Matching uses string.Contains, which is
 * ordinal and case-sensitive, so the message must contain each phrase exactly as written. A
 * message that contains several phrases sets several flags at once.
 */
using oauth_shared.Services.OpenAPI.v1;

namespace oauth_shared.Domain.Services.Communication
{
    /// <summary>
    /// Result type for the account status and account creation calls. Among the account wrappers,
    /// only this one has the UserExists and RGDPNotValidated flags.
    /// </summary>
    public class AccountStatusResponse : BaseResponse<AccountStatusDTO>
    {
        public bool UserNotFound;
        public bool BackupAccountNotAllowed;
        public bool UserExists;
        public bool RGDPNotValidated;

        public AccountStatusResponse(AccountStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Runs after the base constructor has already read the message. For example, "User exists"
        /// sets only UserExists, and "RGDP must be validated" sets only RGDPNotValidated. A null
        /// message throws in the base constructor before these lines run.
        /// </summary>
        public AccountStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            BackupAccountNotAllowed = message.Contains("Backup Account not allowed");
            UserExists = message.Contains("User exists");
            RGDPNotValidated = message.Contains("RGDP must be validated");
        }
    }

    public class ActivationStatusResponse : BaseResponse<ActivationAccountStatusDTO>
    {
        public bool UserNotFound;
        public bool BackupAccountNotAllowed;
        public bool WrongAccountStatus;

        public ActivationStatusResponse(ActivationAccountStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// "Wrong Account status" is written with a capital A, so a message containing "wrong
        /// account status" in lower case leaves WrongAccountStatus false.
        /// </summary>
        public ActivationStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            BackupAccountNotAllowed = message.Contains("Backup Account not allowed");
            WrongAccountStatus = message.Contains("Wrong Account status");
        }
    }

    public class PasswordRecoverStatusResponse : BaseResponse<PasswordRecoverStatusDTO>
    {
        public bool UserNotFound;
        public bool BackupAccountNotAllowed;
        public bool WrongAccountStatus;

        public PasswordRecoverStatusResponse(PasswordRecoverStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Checks the same three phrases as ActivationStatusResponse. Each check reads only the
        /// message, so their order has no effect.
        /// </summary>
        public PasswordRecoverStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            BackupAccountNotAllowed = message.Contains("Backup Account not allowed");
            WrongAccountStatus = message.Contains("Wrong Account status");
        }
    }

    public class DeleteRecoverStatusResponse : BaseResponse<DeleteRecoveryStatusDTO>
    {
        public bool UserNotFound;
        public bool BackupAccountNotAllowed;
        public bool WrongAccountStatus;

        public DeleteRecoverStatusResponse(DeleteRecoveryStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Uses the same phrase set as the other recovery and activation wrappers. A message that
        /// matches none of the phrases leaves all three flags false, and only Message and Success
        /// remain to describe the failure.
        /// </summary>
        public DeleteRecoverStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            BackupAccountNotAllowed = message.Contains("Backup Account not allowed");
            WrongAccountStatus = message.Contains("Wrong Account status");
        }
    }

    public class PasswordChangeStatusResponse : BaseResponse<PasswordChangeStatusDTO>
    {
        public bool UserNotFound;
        public bool BackupAccountNotAllowed;
        public bool WrongAccountStatus;

        public PasswordChangeStatusResponse(PasswordChangeStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// A message such as "User not found; Wrong Account status" would set both UserNotFound and
        /// WrongAccountStatus, because each Contains check runs independently.
        /// </summary>
        public PasswordChangeStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            BackupAccountNotAllowed = message.Contains("Backup Account not allowed");
            WrongAccountStatus = message.Contains("Wrong Account status");
        }
    }

    public class SendCodeStatusResponse : BaseResponse<SendCodeStatusDTO>
    {
        public bool UserNotFound;
        public bool BackupAccountNotAllowed;
        public bool WrongAccountStatus;

        public SendCodeStatusResponse(SendCodeStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Uses the same three checks as the other code and status wrappers in this file.
        /// </summary>
        public SendCodeStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            BackupAccountNotAllowed = message.Contains("Backup Account not allowed");
            WrongAccountStatus = message.Contains("Wrong Account status");
        }
    }

    public class DeletionStatusResponse : BaseResponse<DeletionAccountStatusDTO>
    {
        public bool UserNotFound;
        public bool BackupAccountNotAllowed;
        public bool WrongAccountStatus;

        public DeletionStatusResponse(DeletionAccountStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Uses the same three checks as the other account wrappers with a WrongAccountStatus flag.
        /// </summary>
        public DeletionStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            BackupAccountNotAllowed = message.Contains("Backup Account not allowed");
            WrongAccountStatus = message.Contains("Wrong Account status");
        }
    }

    /// <summary>
    /// Declares no flags of its own. A failure can be told apart only by Success, Message and the
    /// inherited NotAuthorized and NotConnected flags.
    /// </summary>
    public class EmailAddressStatusResponse : BaseResponse<EmailAddressStatusDTO>
    {
        public EmailAddressStatusResponse(EmailAddressStatusDTO item) : base(item)
        {
        }

        public EmailAddressStatusResponse(string message) : base(message)
        {
        }
    }

    public class EmailStatusResponse : BaseResponse<EmailDTO>
    {
        public bool UserNotFound;

        public EmailStatusResponse(EmailDTO item) : base(item)
        {
        }

        /// <summary>
        /// Only one phrase is checked. "User status not found" does not contain "User not found" as
        /// a substring, so that message leaves UserNotFound false.
        /// </summary>
        public EmailStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
        }
    }

    public class RGDPStatusResponse : BaseResponse<RGDPStatusDTO>
    {
        public bool UserNotFound;
        public bool BackupAccountNotAllowed;

        public RGDPStatusResponse(RGDPStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Has no RGDPNotValidated flag, unlike AccountStatusResponse, even though it wraps the
        /// RGDP call results.
        /// </summary>
        public RGDPStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            BackupAccountNotAllowed = message.Contains("Backup Account not allowed");
        }
    }

    public class AccountOptionsStatusResponse : BaseResponse<AccountOptionsStatusDTO>
    {
        public bool UserNotFound;
        public bool BackupAccountNotAllowed;

        public AccountOptionsStatusResponse(AccountOptionsStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Runs the same two checks as RGDPStatusResponse. Any other failure text leaves both flags
        /// false.
        /// </summary>
        public AccountOptionsStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            BackupAccountNotAllowed = message.Contains("Backup Account not allowed");
        }
    }
}
