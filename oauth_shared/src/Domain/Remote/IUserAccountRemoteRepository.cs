/*
 * Declares the asynchronous account operations that a remote repository implementation must
 * provide, using the DTO types from the imported v1 namespace. Each member yields a single status
 * DTO. The account response wrappers hold several of these same DTO types as their Item, such as
 * AccountStatusDTO and RGDPStatusDTO.
 */
using oauth_shared.Services.OpenAPI.v1;
using System.Threading.Tasks;

namespace oauth_shared.Domain.Remote
{
    public interface IUserAccountRemoteRepository
    {
        Task<AccountStatusDTO> GetAccountStatusAsync(EmailDTO dto);
        Task<AccountStatusDTO> CreateNewAccountAsync(NewAccountDTO dto);
        Task<SendCodeStatusDTO> AccountSendCodeAsync(NewCodeDTO dto);
        Task<ActivationAccountStatusDTO> AccountActivateAsync(CodeDTO dto);
        Task<PasswordRecoverStatusDTO> AccountPasswordRecoverAsync(CodeDTO dto);
        Task<PasswordChangeStatusDTO> AccountChangePasswordAsync(NewPasswordDTO dto);
        Task<DeleteRecoveryStatusDTO> AccountDeleteRecoverAsync(CodeDTO dto);
        Task<DeletionAccountStatusDTO> AccountDeletionAsync(EmailDTO dto);
        Task<EmailAddressStatusDTO> ValidateEmailAddressAsync(EmailDTO dto);
        /// <summary>
        /// Both RGDP members return RGDPStatusDTO, so a single RGDPStatusResponse type can wrap the
        /// result of either call.
        /// </summary>
        Task<RGDPStatusDTO> GetRGDPStatusAsync(EmailDTO dto);
        Task<RGDPStatusDTO> ValidateRGDPAsync(NewRGDPDTO dto);
        Task<AccountOptionsStatusDTO> AccountOptionsAsync(EmailDTO dto);
        /// <summary>
        /// This is the only member that takes a raw string instead of a DTO, and it returns the
        /// EmailDTO type that EmailStatusResponse wraps.
        /// </summary>
        Task<EmailDTO> GetEmailAsync(string userid);
    }
}
