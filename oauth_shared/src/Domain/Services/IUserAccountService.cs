using System.Threading.Tasks;
using Newtonsoft.Json;
using oauth_shared.Domain.Services.Communication;
using oauth_shared.Services.OpenAPI.v1;

namespace oauth_shared.Domain.Services
{
    public interface IUserAccountService
    {
    	/// <summary>
        /// The method create account async returns a task of type AccountStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a NewAccountDTO</param>   
        /// <returns>Return an instance of type AccountStatusResponse</returns>
        Task<AccountStatusResponse> CreateNewAccountAsync(NewAccountDTO dto);
        
        /// <summary>
        /// The method get account status async returns a task of type AccountStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a EmailDTO</param>   
        /// <returns>Return an instance of type AccountStatusResponse</returns>
        Task<AccountStatusResponse> GetAccountStatusAsync(EmailDTO dto);
        
        /// <summary>
        /// The method account send code async returns a task of type SendCodeStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a NewCodeDTO</param>   
        /// <returns>Return an instance of type SendCodeStatusResponse</returns>
        Task<SendCodeStatusResponse> AccountSendCodeAsync(NewCodeDTO dto);
        
        /// <summary>
        /// The method account activate async returns a task of type ActivationStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a CodeDTO</param>   
        /// <returns>Return an instance of type ActivationStatusResponse</returns>
        Task<ActivationStatusResponse> AccountActivateAsync(CodeDTO dto);
        
        /// <summary>
        /// The method account password recover async returns a task of type PasswordRecoverStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a CodeDTO</param>   
        /// <returns>Return an instance of type PasswordRecoverStatusResponse</returns>
        Task<PasswordRecoverStatusResponse> AccountPasswordRecoverAsync(CodeDTO dto);
        
        /// <summary>
        /// The method account change password async returns a task of type PasswordChangeStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a NewPasswordDTO</param>   
        /// <returns>Return an instance of type PasswordChangeStatusResponse</returns>
        Task<PasswordChangeStatusResponse> AccountChangePasswordAsync(NewPasswordDTO dto);
        
        /// <summary>
        /// The method account delete recover async returns a task of type DeleteRecoverStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a CodeDTO</param>   
        /// <returns>Return an instance of type DeleteRecoverStatusResponse</returns>
        Task<DeleteRecoverStatusResponse> AccountDeleteRecoverAsync(CodeDTO dto);
        
        /// <summary>
        /// The method account deletion async returns a task of type DeletionStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a EmailDTO</param>   
        /// <returns>Return an instance of type DeletionStatusResponse</returns>
        Task<DeletionStatusResponse> AccountDeletionAsync(EmailDTO dto);
        
        /// <summary>
        /// The method validate email address async returns a task of type EmailAddressStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a EmailDTO</param>   
        /// <returns>Return an instance of type EmailAddressStatusResponse</returns>
        Task<EmailAddressStatusResponse> ValidateEmailAddressAsync(EmailDTO dto);
        
        /// <summary>
        /// The method get RGDP status async returns a task of type RGDPStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a EmailDTO</param>   
        /// <returns>Return an instance of type RGDPStatusResponse</returns>
        Task<RGDPStatusResponse> GetRGDPStatusAsync(EmailDTO dto);
        
        /// <summary>
        /// The method validate RGDP async returns a task of type RGDPStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a NewRGDPDTO</param>   
        /// <returns>Return an instance of type RGDPStatusResponse</returns>
        Task<RGDPStatusResponse> ValidateRGDPAsync(NewRGDPDTO dto);
        
        /// <summary>
        /// The method account options async returns a task of type AccountOptionsStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a EmailDTO</param>   
        /// <returns>Return an instance of type AccountOptionsStatusResponse</returns>
        Task<AccountOptionsStatusResponse> AccountOptionsAsync(EmailDTO dto);
        
        /// <summary>
        /// The method get email async returns a task of type EmailStatusResponse.
        /// </summary>
        /// <param name="userid">Receive as parameter a string</param>   
        /// <returns>Return an instance of type EmailStatusResponse</returns>
        Task<EmailStatusResponse> GetEmailAsync(string userid);
    }
}
