/*
 * Wraps the v2 SecureAPI backup endpoints with the same per-call sequence as the account
 * repository: get a fresh token from the identity, set it as the Bearer header on the HttpClient
 * shared with SecureAPI, then call the endpoint through the identity's async policy when one
 * exists, or directly. Its only state is the three fields set in the constructor, and each public
 * method returns SecureAPI's DTO without looking at it.
 */
using System.Threading.Tasks;
using http_shared.Domain.Services;
using IdentityModel.Client;
using oauth_shared.Domain.Remote;
using oauth_shared.Services.OpenAPI.v2;
using Polly;
using System.Net.Http;
using System.Threading;

namespace oauth_shared.Persistence.Remote
{
    public class UserBackupRemoteRepository : IUserBackupRemoteRepository
    {
        /// <summary>
        /// Built over the identity's client, so the header set in UpdateBearerTokenAsync reaches
        /// its requests.
        /// </summary>
        private readonly SecureAPI _secureAPI;
        private readonly HttpClient _httpClient;

        private readonly IHttpClientIdentity _httpClientIdentity;

        /// <summary>
        /// A null identity passes the null-conditional read, leaving the client null; public calls
        /// then fail at the token refresh.
        /// </summary>
        public UserBackupRemoteRepository(string baseUrl, IHttpClientIdentity httpClientIdentity)
        {
            _httpClientIdentity = httpClientIdentity;
            _httpClient = httpClientIdentity?.IdentityHttpClient;
            _secureAPI = new SecureAPI(baseUrl, _httpClient);
        }

        /// <summary>
        /// Has to precede each SecureAPI call; it replaces the client's default Bearer header with
        /// a newly refreshed token.
        /// </summary>
        protected async Task UpdateBearerTokenAsync()
        {
            var token = await _httpClientIdentity.RefreshTokenOfApiAsync();
            _httpClient.SetBearerToken(token);
        }

        public async Task<CreationBackUpStatusDTO> CreateNewBackupAsync(NewBackUpDTO dto)
        {
            // Refreshed once, outside the policy, so policy retries reuse this token.
            await UpdateBearerTokenAsync();
            CreationBackUpStatusDTO result = null;
            // A null policy falls through to the direct call; HttpPolicyAsync is read on every
            // call rather than cached.
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                // The policy passes CancellationToken.None through to SecureAPI, so nothing
                // cancels the request from outside.
                result = await polly.ExecuteAsync(async token => await _secureAPI.CreateNewBackUpAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                // Without a policy, any exception from SecureAPI reaches the caller directly.
                result = await _secureAPI.CreateNewBackUpAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<BackUpStatusDTO> GetBackUpStatusAsync(BackUpDTO dto)
        {
            // Same sequence, reading a backup's status from a BackUpDTO.
            await UpdateBearerTokenAsync();
            BackUpStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.GetBackUpStatusAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.GetBackUpStatusAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<SendBackUpCodeStatusDTO> BackUpSendCodeAsync(BackUpDTO dto)
        {
            // Same sequence; BackUpDTO is also the input for status, deletion and email
            // validation.
            await UpdateBearerTokenAsync();
            SendBackUpCodeStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.BackUpSendCodeAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.BackUpSendCodeAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<ActivationBackUpStatusDTO> BackUpActivationAsync(BackUpCodeDTO dto)
        {
            // Takes a BackUpCodeDTO, unlike the other methods here, which take BackUpDTO,
            // NewBackUpDTO or ExchangeEmailDTO.
            await UpdateBearerTokenAsync();
            ActivationBackUpStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.BackUpActivationAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.BackUpActivationAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<ExchangeBackUpStatusDTO> ExchangeBackUpAccountAsync(ExchangeEmailDTO dto)
        {
            // Same sequence, forwarding the ExchangeEmailDTO unchanged.
            await UpdateBearerTokenAsync();
            ExchangeBackUpStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.ExchangeBackUpAccountAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.ExchangeBackUpAccountAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<DeletionBackUpStatusDTO> BackUpDeletionAsync(BackUpDTO dto)
        {
            // Same sequence, returning SecureAPI's deletion status as it is.
            await UpdateBearerTokenAsync();
            DeletionBackUpStatusDTO result = null;
            var polly = _httpClientIdentity.HttpPolicyAsync;
            if (polly != null)
            {
                result = await polly.ExecuteAsync(async token => await _secureAPI.BackUpDeletionAsync(dto, token), CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                result = await _secureAPI.BackUpDeletionAsync(dto).ConfigureAwait(false);
            }

            return result;
        }

        public async Task<EmailAddressStatusDTO> ValidateEmailAddressAsync(BackUpDTO dto)
        {
            // Same name as the account repository's method but a v2 call with a BackUpDTO input;
            // both return EmailAddressStatusDTO.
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
    }
}
