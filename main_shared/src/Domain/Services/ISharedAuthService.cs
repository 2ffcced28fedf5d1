/*
 * Declares the account operations: email and password sign-in, sign-in through an IBrowser for two
 * external providers, account creation and activation, code sending for activation, password
 * recovery and deletion, consent checks and token storage. Most results come back as status DTOs
 * from oauth_shared, while email and password sign-in and password changes report only a bool.
 */
using mobile_handler.Domain.Models;
using oauth_shared.Services.OpenAPI.v1;
using IdentityModel.OidcClient.Browser;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedAuthService
    {
        string UserEmailAddress { get; }
        bool IsExternalAccount { get; }
        string UserID { get; }
        Task<AccountStatusDTO> GetConnectivityStatus(string email);
        Task<AccountStatusDTO> GetAccountStatus(string email);

        /// <summary>
        /// The three Activate calls share one shape, email plus code, and each returns a status DTO
        /// of its own type.
        /// </summary>
        Task<ActivationAccountStatusDTO> ActivateAccountAsync(string email, string code);
        Task<PasswordRecoverStatusDTO> ActivatePasswordRecoveryAsync(string email, string code);
        Task<DeleteRecoveryStatusDTO> ActivateDeleteRecoveryAsync(string email, string code);

        Task<AccountStatusDTO> CreateAccountAsync(string email, string password, bool cguValidated, bool optinEmailForProducts, bool optinEmailForApps);
        Task<bool> ChangePasswordAsync(string email, string newpassword);
        Task<SendCodeStatusDTO> SendActivationCodeAsync(string email);
        Task<SendCodeStatusDTO> SendPasswordRecoveryCodeAsync(string email);
        Task<SendCodeStatusDTO> SendAccountDeletionCodeAsync(string email);

        /// <summary>
        /// This call and the token calls below it (logout, cleaning, reading the stored tokens,
        /// reading the user id from a token) are synchronous.
        /// </summary>
        bool IsAppReadyAndConnected();
        Task<bool> ConnectAndGetTokenAsync(string email, string password);
        Task<RGDPStatusDTO> ConnectAndGetGoogleTokenAsync(IBrowser browser);
        Task<RGDPStatusDTO> ConnectAndGetFacebookTokenAsync(IBrowser browser);
        bool LogoutAndCleanToken();
        bool CleanTokenFromSecureStorage();
        AuthSecureTokens GetAuthSecureTokenStored();
        string GetUserIdFromToken(string accessToken);

        Task<bool> IsRGDPValidated(string email);
        /// <summary>
        /// provider is a plain string; the consent flags come in a different order here than in
        /// CreateAccountAsync (optinEmailForApps before optinEmailForProducts), so named arguments
        /// keep them from being swapped.
        /// </summary>
        Task<RGDPStatusDTO> ValidateRGDPAsync(string email, string provider, bool cguValidated, bool optinEmailForApps, bool optinEmailForProducts);
        Task<EmailAddressStatusDTO> ValidateEmailAddressAsync(string email);
        bool GetRGDPOptinsAndUpdateOneSignal(string email);
        
        Task<DeletionAccountStatusDTO> DeleteAccountAsync(string email);
        Task<AccountOptionsStatusDTO> GetAccountOptions(string email);
    }
}
