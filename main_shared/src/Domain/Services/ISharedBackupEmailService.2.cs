/*
 * Declares the backup email lifecycle: status, authorization, creation, activation by code,
 * exchange with the primary address, deletion and validation. The alias pins EmailAddressStatusDTO
 * to the v1 type while the v2 namespace is also imported.
 */
using oauth_shared.Services.OpenAPI.v1;
using oauth_shared.Services.OpenAPI.v2;
using EmailAddressStatusDTO = oauth_shared.Services.OpenAPI.v1.EmailAddressStatusDTO;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedBackupEmailService
    {
        string BackupEmailAddress { get; }
        Task<BackUpStatusType> GetBackUpStatus(string backupEmail);
        /// <summary>
        /// Returns a nullable bool, so callers must handle null as well as true and false.
        /// </summary>
        Task<bool?> IsBackUpEmailAuthorized();
        Task<CreationBackUpStatusType> CreateBackUpEmail(string backupEmail, string newpassword);
        Task<ActivationBackUpStatusType> ActivateBackUpEmail(string code);
        Task<BackUpCodeStatusType> SendActivationCodeAsync(string backupEmail);
        Task<ExchangeBackUpStatusType> ExchangeBackUpEmailAsNewPrimaryEmail(string backupEmail, string primaryEmail);
        Task<DeletionBackUpStatusType> DeleteBackupEmail(string backupEmail);
        Task<EmailAddressStatusDTO> ValidateBackEmailAddressAsync(string backupEmail);
    }
}
