/*
 * Wraps the v1 SecureAPI account endpoints so that each call carries a freshly obtained bearer
 * token and, when one is configured, runs under the identity's async policy. The constructor takes
 * the HttpClient from the injected identity and hands that same instance to SecureAPI, so a header
 * set on it reaches SecureAPI's later requests. Each public method follows one sequence: refresh
 * the token, set it on the shared client, then call the matching SecureAPI method through the
 * policy or directly, and return its DTO unchanged.
 */
using System.Threading.Tasks;
using http_shared.Domain.Services;
using IdentityModel.Client;
using oauth_shared.Domain.Remote;
using oauth_shared.Services.OpenAPI.v1;
using Polly;
using System.Net.Http;
using System.Threading;

namespace oauth_shared.Persistence.Remote
{
    public class UserAccountRemoteRepository : IUserAccountRemoteRepository
    {
        /// <summary>
        /// Built over the identity's HttpClient rather than its own, which is why setting the
        /// Authorization header in UpdateBearerTokenAsync affects the requests it sends.
        /// </summary>
        private readonly SecureAPI _secureAPI;
        /// <summary>
        /// Its default Authorization header is rewritten at the start of every public call, not per
        /// request, so the header in force is whichever token was set last.
        /// </summary>
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Supplies the client, the token refresh and the optional policy; HttpPolicyAsync is read
        /// again on each call rather than cached in a field.
        /// </summary>
        private readonly IHttpClientIdentity _httpClientIdentity;

        /// <summary>
        /// The null-conditional read tolerates a null identity here, leaving _httpClient null and
        /// passing null on to SecureAPI; the first public call would then fail when
        /// UpdateBearerTokenAsync calls through _httpClientIdentity.
        /// </summary>
        public UserAccountRemoteRepository(string baseUrl, IHttpClientIdentity httpClientIdentity)
        {
            _httpClientIdentity = httpClientIdentity;
            _httpClient = httpClientIdentity?.IdentityHttpClient;
            _secureAPI = new SecureAPI(baseUrl, _httpClient);
        }

        /// <summary>
        /// Must run before each SecureAPI request: it awaits a new API token from the identity and
        /// sets it as the client's default Bearer Authorization header with IdentityModel's
        /// SetBearerToken; skipping it sends whatever header the client already holds.
        /// </summary>
        protected async Task UpdateBearerTokenAsync()
        {
            var token = await _httpClientIdentity.RefreshTokenOfApiAsync();
            _httpClient.SetBearerToken(token);
        }

        public async Task<AccountStatusDTO> GetAccountStatusAsync(EmailDTO dto)
        {
            // Refreshed once, before the policy runs, so any retries the policy makes reuse this
            // same token instead of fetching a new one.
            await UpdateBearerTokenAsync();
            AccountStatusDTO result = null;
            // A null policy selects the direct call below; otherwise the policy wraps the request
            // and handles its failures as configured.
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                // The policy hands its cancellation token, here CancellationToken.None, to
                // SecureAPI, so the request cannot be cancelled from outside.
                result = await polly.ExecuteAsync(async token => await _secureAPI.GetAccountStatusAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                // The overload without a token, with no policy around it, so any exception goes
                // straight to the caller.
                result = await _secureAPI.GetAccountStatusAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<AccountStatusDTO> CreateNewAccountAsync(NewAccountDTO dto)
        {
            // Same refresh-then-policy-or-direct sequence as GetAccountStatusAsync, forwarding the
            // new-account DTO.
            await UpdateBearerTokenAsync();
            AccountStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.CreateNewAccountAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.CreateNewAccountAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<SendCodeStatusDTO> AccountSendCodeAsync(NewCodeDTO dto)
        {
            // Same sequence; the send-code status comes back from SecureAPI as it is.
            await UpdateBearerTokenAsync();
            SendCodeStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.AccountSendCodeAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.AccountSendCodeAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<ActivationAccountStatusDTO> AccountActivateAsync(CodeDTO dto)
        {
            await UpdateBearerTokenAsync();
            ActivationAccountStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                // This wrapper is named AccountActivateAsync, but the SecureAPI method it calls is
                // AccountActivationAsync.
                result = await polly.ExecuteAsync(async token => await _secureAPI.AccountActivationAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.AccountActivationAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<PasswordRecoverStatusDTO> AccountPasswordRecoverAsync(CodeDTO dto)
        {
            // Shares CodeDTO with activation and delete recovery; only the SecureAPI method chosen
            // tells them apart.
            await UpdateBearerTokenAsync();
            PasswordRecoverStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.AccountPasswordRecoverAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.AccountPasswordRecoverAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<PasswordChangeStatusDTO> AccountChangePasswordAsync(NewPasswordDTO dto)
        {
            // Same sequence, carrying a NewPasswordDTO.
            await UpdateBearerTokenAsync();
            PasswordChangeStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.AccountChangePasswordAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.AccountChangePasswordAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<DeleteRecoveryStatusDTO> AccountDeleteRecoverAsync(CodeDTO dto)
        {
            // Same sequence as password recovery, with the same CodeDTO input, but a
            // delete-recovery status result.
            await UpdateBearerTokenAsync();
            DeleteRecoveryStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.AccountDeleteRecoverAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.AccountDeleteRecoverAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<DeletionAccountStatusDTO> AccountDeletionAsync(EmailDTO dto)
        {
            // Takes only an EmailDTO, like GetAccountStatusAsync and ValidateEmailAddressAsync.
            await UpdateBearerTokenAsync();
            DeletionAccountStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.AccountDeletionAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.AccountDeletionAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<EmailAddressStatusDTO> ValidateEmailAddressAsync(EmailDTO dto)
        {
            // Same sequence; the email DTO is passed through without local checks.
            await UpdateBearerTokenAsync();
            EmailAddressStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.ValidateEmailAddressAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.ValidateEmailAddressAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<RGDPStatusDTO> GetRGDPStatusAsync(EmailDTO dto)
        {
            // Reads the status with only an email, whereas ValidateRGDPAsync below sends a
            // NewRGDPDTO; both return RGDPStatusDTO.
            await UpdateBearerTokenAsync();
            RGDPStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.GetRGDPStatusAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.GetRGDPStatusAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<RGDPStatusDTO> ValidateRGDPAsync(NewRGDPDTO dto)
        {
            // Same sequence, returning the same RGDPStatusDTO type as GetRGDPStatusAsync.
            await UpdateBearerTokenAsync();
            RGDPStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.ValidateRGDPAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.ValidateRGDPAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<AccountOptionsStatusDTO> AccountOptionsAsync(EmailDTO dto)
        {
            // Same sequence, returning the options status for the given email.
            await UpdateBearerTokenAsync();
            AccountOptionsStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.AccountOptionsAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.AccountOptionsAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<EmailDTO> GetEmailAsync(string userid)
        {
            // The only method taking a raw string instead of a DTO; the user id is forwarded
            // unchanged, so a null or empty id reaches SecureAPI as given.
            await UpdateBearerTokenAsync();
            EmailDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.GetEmailAsync(userid, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.GetEmailAsync(userid).ConfigureAwait(false);
            }

            return result;
        }

    }
}
