using System.Threading.Tasks;
using oauth_shared.Services.OpenAPI.v1;
using oauth_shared.Services.OpenAPI.v2;
using EmailAddressStatusDTO = oauth_shared.Services.OpenAPI.v1.EmailAddressStatusDTO;

namespace main_shared.Domain.Services
{
    /// <summary>
    /// Shared service for email backup operations.
    /// </summary>
    public interface ISharedBackupEmailService
    {
        /// <summary>
        /// Backup email address.
        /// </summary>
        string BackupEmailAddress { get; }

        /// <summary>
        /// Determines email backup is authorized based on current user credentials and external providers.
        /// Returns null if the account options could not be retrieved.
        /// </summary>
        Task<bool?> IsBackUpEmailAuthorized();

        /// <summary>
        /// Check state of backup email.
        /// </summary>
        Task<BackUpStatusType> GetBackUpStatus(string backupEmail);

        /// <summary>
        /// Create a new backup email.
        /// </summary>
        Task<CreationBackUpStatusType> CreateBackUpEmail(string backupEmail, string newpassword);

        /// <summary>
        /// Activate a backup account through the code sent to the specified email.
        /// </summary>
        Task<ActivationBackUpStatusType> ActivateBackUpEmail(string code);

        /// <summary>
        /// Send notification with code to activate a backup account.
        /// </summary>
        Task<BackUpCodeStatusType> SendActivationCodeAsync(string backupEmail);

        /// <summary>
        /// Exchange Backup email with user primary email.
        /// </summary>
        Task<ExchangeBackUpStatusType> ExchangeBackUpEmailAsNewPrimaryEmail(string backupEmail, string primaryEmail);

        /// <summary>
        /// Remove backup email registry.
        /// </summary>
        Task<DeletionBackUpStatusType> DeleteBackupEmail(string backupEmail);

        /// <summary>
        /// Validate email address.
        /// </summary>
        Task<EmailAddressStatusDTO> ValidateBackEmailAddressAsync(string email);
    }
}
