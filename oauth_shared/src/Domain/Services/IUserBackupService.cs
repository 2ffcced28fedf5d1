using System.Threading.Tasks;
using Newtonsoft.Json;
using oauth_shared.Domain.Services.Communication;
using oauth_shared.Services.OpenAPI.v2;

namespace oauth_shared.Domain.Services
{
    /// <summary>
    /// Contract for the backup e-mail account attached to a user, built on the OpenAPI v2 DTOs
    /// rather than the v1 types used by the account service. Most calls take a BackUpDTO, while
    /// creation, activation and exchange each take their own DTO type. Each outcome comes back as a
    /// dedicated status response. ValidateEmailAddressAsync shares its name and its
    /// EmailAddressStatusResponse with the account service but takes a BackUpDTO, so a class
    /// implementing both interfaces gets two overloads distinguished only by parameter type.
    /// Replacing the backup address goes through ExchangeBackUpAccountAsync with an
    /// ExchangeEmailDTO, not through deletion followed by creation.
    /// </summary>
    public interface IUserBackupService
    {
    	/// <summary>
        /// The method get back up status async returns a task of type BackUpStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a BackUpDTO</param>   
        /// <returns>Return an instance of type BackUpStatusResponse</returns>
        Task<BackUpStatusResponse> GetBackUpStatusAsync(BackUpDTO dto);
        
        /// <summary>
        /// The method create new backup async returns a task of type CreationBackUpStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a NewBackUpDTO</param>   
        /// <returns>Return an instance of type CreationBackUpStatusResponse</returns>
        Task<CreationBackUpStatusResponse> CreateNewBackupAsync(NewBackUpDTO dto);
        
        /// <summary>
        /// The method back up send code async returns a task of type SendBackUpCodeStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a BackUpDTO</param>   
        /// <returns>Return an instance of type SendBackUpCodeStatusResponse</returns>
        Task<SendBackUpCodeStatusResponse> BackUpSendCodeAsync(BackUpDTO dto);
        
        /// <summary>
        /// The method back up activation async returns a task of type ActivationBackUpStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a BackUpCodeDTO</param>   
        /// <returns>Return an instance of type ActivationBackUpStatusResponse</returns>
        Task<ActivationBackUpStatusResponse> BackUpActivationAsync(BackUpCodeDTO dto);
        
        /// <summary>
        /// The method exchange back up account async returns a task of type ExchangeBackUpStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a ExchangeEmailDTO</param>   
        /// <returns>Return an instance of type ExchangeBackUpStatusResponse</returns>
        Task<ExchangeBackUpStatusResponse> ExchangeBackUpAccountAsync(ExchangeEmailDTO dto);
        
        /// <summary>
        /// The method back up deletion async returns a task of type DeletionBackUpStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a BackUpDTO</param>   
        /// <returns>Return an instance of type DeletionBackUpStatusResponse</returns>
        Task<DeletionBackUpStatusResponse> BackUpDeletionAsync(BackUpDTO dto);
        
        /// <summary>
        /// The method validate email address async returns a task of type EmailAddressStatusResponse.
        /// </summary>
        /// <param name="dto">Receive as parameter a BackUpDTO</param>   
        /// <returns>Return an instance of type EmailAddressStatusResponse</returns>
        Task<EmailAddressStatusResponse> ValidateEmailAddressAsync(BackUpDTO dto);
    }
}
