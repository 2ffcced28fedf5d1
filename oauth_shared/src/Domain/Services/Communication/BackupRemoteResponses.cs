/*
 * Wraps the v2 backup status DTOs in success-or-failure results built on BaseResponse. The message
 * constructors derive boolean flags by case-sensitive substring matching, so they depend on exact
 * phrase spelling. For example, "BackUp not found" and "Backup Status not found" differ in case
 * and are matched separately. On the success path every flag stays false.
 */
using oauth_shared.Services.OpenAPI.v2;

namespace oauth_shared.Domain.Services.Communication
{
    public class CreationBackUpStatusResponse : BaseResponse<CreationBackUpStatusDTO>
    {
        public bool BackUpExists;
        public bool UserStatusNotFound;
        public bool UserBackupStatusFound;

        public CreationBackUpStatusResponse(CreationBackUpStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// For example, "BackUp exists" sets only BackUpExists, while "User backup found" sets
        /// UserBackupStatusFound. Unlike the other flags here, that flag reports that something was
        /// found rather than missing.
        /// </summary>
        public CreationBackUpStatusResponse(string message) : base(message)
        {
            BackUpExists = message.Contains("BackUp exists");
            UserStatusNotFound = message.Contains("User status not found");
            UserBackupStatusFound = message.Contains("User backup found");
        }
    }

    public class BackUpStatusResponse : BaseResponse<BackUpStatusDTO>
    {
        public bool BackUpNotFound;
        public bool BackupStatusNotFound;

        public BackUpStatusResponse(BackUpStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// A message reading "Backup Status not found" sets only BackupStatusNotFound, because
        /// "BackUp not found" is not a substring of it.
        /// </summary>
        public BackUpStatusResponse(string message) : base(message)
        {
            BackUpNotFound = message.Contains("BackUp not found");
            BackupStatusNotFound = message.Contains("Backup Status not found");
        }
    }

    public class SendBackUpCodeStatusResponse : BaseResponse<SendBackUpCodeStatusDTO>
    {
        public bool BackUpNotFound;
        public bool UserStatusNotFound;
        public bool BackupStatusNotFound;
        public bool WrongBackupStatus;

        public SendBackUpCodeStatusResponse(SendBackUpCodeStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// The four checks are independent. A message such as "BackUp not found; User status not
        /// found" would set both BackUpNotFound and UserStatusNotFound.
        /// </summary>
        public SendBackUpCodeStatusResponse(string message) : base(message)
        {
            BackUpNotFound = message.Contains("BackUp not found");
            UserStatusNotFound = message.Contains("User status not found");
            BackupStatusNotFound = message.Contains("Backup Status not found");
            WrongBackupStatus = message.Contains("Wrong BackUp status");
        }
    }

    public class ActivationBackUpStatusResponse : BaseResponse<ActivationBackUpStatusDTO>
    {
        public bool BackUpNotFound;
        public bool UserStatusNotFound;
        public bool BackupStatusNotFound;
        public bool WrongBackupStatus;

        public ActivationBackUpStatusResponse(ActivationBackUpStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Checks the same four phrases as SendBackUpCodeStatusResponse.
        /// </summary>
        public ActivationBackUpStatusResponse(string message) : base(message)
        {
            BackUpNotFound = message.Contains("BackUp not found");
            UserStatusNotFound = message.Contains("User status not found");
            BackupStatusNotFound = message.Contains("Backup Status not found");
            WrongBackupStatus = message.Contains("Wrong BackUp status");
        }
    }


    public class ExchangeBackUpStatusResponse : BaseResponse<ExchangeBackUpStatusDTO>
    {
        public bool BackUpNotFound;
        public bool UserStatusNotFound;
        public bool BackupStatusNotFound;
        public bool UserNotFound;

        public ExchangeBackUpStatusResponse(ExchangeBackUpStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Checks both "User status not found" and "User not found". Neither phrase is a substring
        /// of the other, so each one sets only its own flag.
        /// </summary>
        public ExchangeBackUpStatusResponse(string message) : base(message)
        {
            BackUpNotFound = message.Contains("BackUp not found");
            UserStatusNotFound = message.Contains("User status not found");
            BackupStatusNotFound = message.Contains("Backup Status not found");
            UserNotFound = message.Contains("User not found");
        }
    }
    public class DeletionBackUpStatusResponse : BaseResponse<DeletionBackUpStatusDTO>
    {
        public bool BackUpNotFound;
        public bool UserStatusNotFound;
        public bool BackupStatusNotFound;
        public bool UserNotFound;
        public bool WrongBackupStatus;

        public DeletionBackUpStatusResponse(DeletionBackUpStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Runs the exchange checks plus "Wrong BackUp status". UserNotFound is assigned last, but
        /// the order has no effect because each flag depends only on the message.
        /// </summary>
        public DeletionBackUpStatusResponse(string message) : base(message)
        {
            BackUpNotFound = message.Contains("BackUp not found");
            UserStatusNotFound = message.Contains("User status not found");
            BackupStatusNotFound = message.Contains("Backup Status not found");
            WrongBackupStatus = message.Contains("Wrong BackUp status");
            UserNotFound = message.Contains("User not found");
        }
    }
}
