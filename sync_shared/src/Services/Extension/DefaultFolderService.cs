/*
 * Requests the default note, card and flash card folders from a remote repository, sending a
 * ColorFolderDTO and wrapping each reply in a LastUpdateResponse. The three methods share one
 * error mapping. An ApiException carrying a MessageDTO returns the exception's message. Other
 * ApiExceptions return "Not authorized." after a re-authentication attempt when the status is 401.
 * A Polly timeout returns "TimeOutException", and anything else returns "Exception". Callers
 * therefore inspect the response instead of catching exceptions, and no request is repeated after
 * re-authentication.
 */
using http_shared.Domain.Services;
using Polly;
using Polly.Timeout;
using System;
using System.Threading.Tasks;
using sync_shared.Domain.Remote.Extension;
using sync_shared.Domain.Services.Communication;
using sync_shared.Domain.Services.Extension;
using sync_shared.Persistence.Remote.Extension;
using sync_shared.Services.OpenAPI.v4;

namespace sync_shared.Services.Extension
{
    public class DefaultFolderService : IDefaultFolderService
    {
        private readonly IHttpClientAccount _httpClientAccount;
        private readonly IDefaultFolderRemoteRepository _defaultFolderRemoteRepository;
        /// <summary>
        /// The base URL and the account both go to the repository, so requests and the 401 handling
        /// below act on the same account.
        /// </summary>
        public DefaultFolderService(string baseUrl, IHttpClientAccount httpClientAccount)
        {
            _httpClientAccount = httpClientAccount;
            _defaultFolderRemoteRepository = new DefaultFolderRemoteRepository(baseUrl, httpClientAccount);
        }
        public async Task<LastUpdateResponse> GetDefaultNoteFolderAsync(ColorFolderDTO dto)
        {
            try
            {
                return new LastUpdateResponse(await _defaultFolderRemoteRepository.GetDefaultNoteFolderAsync(dto));
            }

            catch (ApiException<MessageDTO> exc)
            {

                // Passes on the exception's own Message text rather than reading fields from the
                // MessageDTO.
                return new LastUpdateResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                // A 401 asks the account to re-authenticate or disconnect, but this request is not
                // repeated, so the caller sees "Not authorized." either way. Non-401 API errors
                // get the same text without that step.
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new LastUpdateResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new LastUpdateResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new LastUpdateResponse("Exception");
            }
        }
        /// <summary>
        /// Same flow as GetDefaultNoteFolderAsync, delegating to the repository's card folder call.
        /// </summary>
        public async Task<LastUpdateResponse> GetDefaultCardFolderAsync(ColorFolderDTO dto)
        {
            try
            {
                return new LastUpdateResponse(await _defaultFolderRemoteRepository.GetDefaultCardFolderAsync(dto));
            }

            catch (ApiException<MessageDTO> exc)
            {

                return new LastUpdateResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new LastUpdateResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new LastUpdateResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new LastUpdateResponse("Exception");
            }
        }

        /// <summary>
        /// Same flow as GetDefaultNoteFolderAsync, delegating to the repository's flash card folder
        /// call.
        /// </summary>
        public async Task<LastUpdateResponse> GetDefaultFlashCardFolderAsync(ColorFolderDTO dto)
        {
            try
            {
                return new LastUpdateResponse(await _defaultFolderRemoteRepository.GetDefaultFlashCardFolderAsync(dto));
            }

            catch (ApiException<MessageDTO> exc)
            {

                return new LastUpdateResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new LastUpdateResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new LastUpdateResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new LastUpdateResponse("Exception");
            }
        }
    }
}
