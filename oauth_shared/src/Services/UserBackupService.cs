/*
 * Exposes remote backup operations through a guarded pattern: a connectivity check, one awaited
 * repository call, and a typed response built either from the returned DTO or from a failure
 * message. The repository is created in the constructor around the injected identity client. That
 * client also performs the connectivity check and the reconnect after a 401. An unauthorized call
 * gets "Not authorized." after the reconnect attempt and is not retried. The email-validation
 * method converts its result into a DTO from another API version before wrapping it.
 */
using System;
using System.Threading.Tasks;
using oauth_shared.Domain.Remote;
using oauth_shared.Domain.Services;
using oauth_shared.Domain.Services.Communication;
using oauth_shared.Persistence.Remote;
using oauth_shared.Services.OpenAPI.v2;
using Polly.Timeout;
using http_shared.Domain.Services;

namespace oauth_shared.Services
{
    public class UserBackupService : IUserBackupService
    {
        
        private readonly IUserBackupRemoteRepository _userBackupRemoteRepository;
        private readonly IHttpClientIdentity _httpClientIdentity;

        public UserBackupService(IHttpClientIdentity httpClientIdentity)
        {
            // The same identity client carries the repository's requests and the reconnect
            // performed in each catch block.
            _userBackupRemoteRepository = new UserBackupRemoteRepository("https://login-mservice.example", httpClientIdentity);
            _httpClientIdentity  = httpClientIdentity;
        }

        /// <summary>
        /// Reads the backup status. Failures yield "Not connected.", the API exception's message,
        /// "Not authorized.", "TimeOutException" or "Exception".
        /// </summary>
        public async Task<BackUpStatusResponse> GetBackUpStatusAsync(BackUpDTO dto)
        {
            try
            {
                // Returning here means no request is made, so no catch clause and no reconnect
                // runs while offline.
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new BackUpStatusResponse("Not connected.");

                return new BackUpStatusResponse(await _userBackupRemoteRepository.GetBackUpStatusAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                // Clauses are tried in order, so an API error typed with a MessageDTO body passes
                // its exception Message through before the general ApiException clause.
                return new BackUpStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                // Only 401 triggers a reconnect; a 403 or 500 also returns "Not authorized.", but
                // without one.
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new BackUpStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new BackUpStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new BackUpStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Creates a backup from the given data; a failed creation is reported only through the
        /// response message.
        /// </summary>
        public async Task<CreationBackUpStatusResponse> CreateNewBackupAsync(NewBackUpDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new CreationBackUpStatusResponse("Not connected.");

                return new CreationBackUpStatusResponse(await _userBackupRemoteRepository.CreateNewBackupAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new CreationBackUpStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new CreationBackUpStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new CreationBackUpStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new CreationBackUpStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Requests a code for the backup described by the BackUpDTO and wraps the result in a
        /// SendBackUpCodeStatusResponse.
        /// </summary>
        public async Task<SendBackUpCodeStatusResponse> BackUpSendCodeAsync(BackUpDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new SendBackUpCodeStatusResponse("Not connected.");

                return new SendBackUpCodeStatusResponse(await _userBackupRemoteRepository.BackUpSendCodeAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new SendBackUpCodeStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new SendBackUpCodeStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new SendBackUpCodeStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new SendBackUpCodeStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Submits a BackUpCodeDTO for activation; a rejection from the server comes back as the
        /// exception's message inside the response rather than as a thrown error.
        /// </summary>
        public async Task<ActivationBackUpStatusResponse> BackUpActivationAsync(BackUpCodeDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new ActivationBackUpStatusResponse("Not connected.");

                return new ActivationBackUpStatusResponse(await _userBackupRemoteRepository.BackUpActivationAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new ActivationBackUpStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new ActivationBackUpStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new ActivationBackUpStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new ActivationBackUpStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Sends an ExchangeEmailDTO to the exchange call; the response and its failure messages
        /// follow the same ladder as the other methods.
        /// </summary>
        public async Task<ExchangeBackUpStatusResponse> ExchangeBackUpAccountAsync(ExchangeEmailDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new ExchangeBackUpStatusResponse("Not connected.");

                return new ExchangeBackUpStatusResponse(await _userBackupRemoteRepository.ExchangeBackUpAccountAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new ExchangeBackUpStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new ExchangeBackUpStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new ExchangeBackUpStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new ExchangeBackUpStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Requests deletion of the backup described by the BackUpDTO and wraps the result in a
        /// DeletionBackUpStatusResponse.
        /// </summary>
        public async Task<DeletionBackUpStatusResponse> BackUpDeletionAsync(BackUpDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new DeletionBackUpStatusResponse("Not connected.");

                return new DeletionBackUpStatusResponse(await _userBackupRemoteRepository.BackUpDeletionAsync(dto));
            }
            catch (ApiException<MessageDTO> e)
            {
                return new DeletionBackUpStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new DeletionBackUpStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new DeletionBackUpStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new DeletionBackUpStatusResponse("Exception");
            }
        }

        /// <summary>
        /// Returns the v1 EmailAddressStatusResponse type that the account service's validation
        /// also returns, so callers can treat both results alike.
        /// </summary>
        public async Task<EmailAddressStatusResponse> ValidateEmailAddressAsync(BackUpDTO dto)
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return new EmailAddressStatusResponse("Not connected.");
                // The result is held in a local so that its status can be converted instead of
                // being wrapped directly.
                var t = await _userBackupRemoteRepository.ValidateEmailAddressAsync(dto);
                // The explicit enum cast keeps the underlying number, so the two status enums must
                // keep matching numeric values. A value of 2 becomes whichever v1 member is 2, or
                // an unnamed value if none is, with no error. A null result throws here and ends
                // as "Exception".
                return new EmailAddressStatusResponse(new oauth_shared.Services.OpenAPI.v1.EmailAddressStatusDTO() { EmailAddressStatus = (oauth_shared.Services.OpenAPI.v1.EmailAddressStatusType)t.EmailAddressStatus }); 
            }
            catch (ApiException<MessageDTO> e)
            {
                return new EmailAddressStatusResponse(e.Message);
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    await _httpClientIdentity.TryReconnectAsync();
                }
                return new EmailAddressStatusResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                // Unlike the account service's validation, this method catches timeouts and other
                // exceptions and turns them into messages.
                return new EmailAddressStatusResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new EmailAddressStatusResponse("Exception");
            }
        }

    }
}
