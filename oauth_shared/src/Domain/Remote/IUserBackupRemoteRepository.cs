/*
 * Declares the asynchronous backup operations of a remote repository, each taking one v2 request
 * DTO and returning one status DTO. Most of the returned DTO types are the Item types of the
 * matching backup response wrappers.
 */
using oauth_shared.Services.OpenAPI.v2;
using System.Threading.Tasks;

namespace oauth_shared.Domain.Remote
{
    public interface IUserBackupRemoteRepository
    {
        Task<CreationBackUpStatusDTO> CreateNewBackupAsync(NewBackUpDTO dto);
        Task<BackUpStatusDTO> GetBackUpStatusAsync(BackUpDTO dto);
        Task<SendBackUpCodeStatusDTO> BackUpSendCodeAsync(BackUpDTO dto);
        Task<ActivationBackUpStatusDTO> BackUpActivationAsync(BackUpCodeDTO dto);
        Task<ExchangeBackUpStatusDTO> ExchangeBackUpAccountAsync(ExchangeEmailDTO dto);
        Task<DeletionBackUpStatusDTO> BackUpDeletionAsync(BackUpDTO dto);
        Task<EmailAddressStatusDTO> ValidateEmailAddressAsync(BackUpDTO dto);
    }
}
