/*
 * Exposes user profile operations backed by a remote repository: reading the profile, recording
 * first and last scans, reading a survey query and voting on it, recording a like vote, saving
 * profile options and reading paper options. Each method forwards its argument to the matching
 * repository call and wraps the result in a UserProfileResponse, or a SurveyQueryResponse for the
 * two survey methods. Every failure is turned into the same kind of response carrying error text,
 * so no method throws to its caller. The repository and the 401 handling share the one account
 * passed to the constructor.
 */
using http_shared.Domain.Services;
using Polly;
using sync_shared.Domain.Remote.Extension;
using sync_shared.Domain.Services;
using sync_shared.Domain.Services.Communication;
using sync_shared.Domain.Services.Extension;
using sync_shared.Persistence.Remote.Extension;
using sync_shared.Services.OpenAPI.v4;
using System;
using System.Threading.Tasks;
using Polly.Timeout;

namespace sync_shared.Services.Extension
{
    public class UserProfileService : IUserProfileService
    {
        private readonly IHttpClientAccount _httpClientAccount;
        private readonly IUserProfileRemoteRepository _userProfileRemoteRepository;
        /// <summary>
        /// Builds the repository from the caller's base URL and account, and also keeps the account
        /// so a 401 can trigger re-authentication on it.
        /// </summary>
        public UserProfileService(string baseUrl, IHttpClientAccount httpClientAccount)
        {
            _httpClientAccount = httpClientAccount;
            _userProfileRemoteRepository = new UserProfileRemoteRepository(baseUrl, httpClientAccount);
        }
        /// <summary>
        /// Takes no input, so which profile is read rests with the repository and the account it
        /// was given.
        /// </summary>
        public async Task<UserProfileResponse> GetUserProfileAsync()
        {
            try
            {
                return new UserProfileResponse(await _userProfileRemoteRepository.GetUserProfileAsync());
            }

            catch (ApiException<MessageDTO> exc)
            {

                // Passes on the exception's own Message text rather than reading fields from the
                // MessageDTO.
                return new UserProfileResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                // Re-authentication is attempted only for 401, and the request is not retried
                // afterwards; any other API status code also comes back as "Not authorized.".
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new UserProfileResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                // TimeoutRejectedException is Polly's signal that a timeout policy cut the call
                // short; it is reported as the fixed text "TimeOutException".
                return new UserProfileResponse("TimeOutException");
            }
            catch (Exception)
            {
                // Catch-all so that network, parsing or other unexpected errors still yield a
                // response; the original exception details are dropped.
                return new UserProfileResponse("Exception");
            }
        }

        /// <summary>
        /// Forwards the FirstScanDTO unchanged and reports the repository's result through a
        /// UserProfileResponse, with the same error mapping as GetUserProfileAsync.
        /// </summary>
        public async Task<UserProfileResponse> SetFirstScanCRMAsync(FirstScanDTO dto)
        {
            try
            {
                return new UserProfileResponse(await _userProfileRemoteRepository.SetFirstScanCRMAsync(dto));
            }

            catch (ApiException<MessageDTO> exc)
            {

                return new UserProfileResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new UserProfileResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new UserProfileResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new UserProfileResponse("Exception");
            }
        }

        /// <summary>
        /// Counterpart of SetFirstScanCRMAsync for the last scan, taking a LastScanDTO.
        /// </summary>
        public async Task<UserProfileResponse> SetLastScanCRMAsync(LastScanDTO dto)
        {
            try
            {
                return new UserProfileResponse(await _userProfileRemoteRepository.SetLastScanCRMAsync(dto));
            }

            catch (ApiException<MessageDTO> exc)
            {

                return new UserProfileResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new UserProfileResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new UserProfileResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new UserProfileResponse("Exception");
            }
        }

        /// <summary>
        /// Returns a SurveyQueryResponse instead of a UserProfileResponse, so callers of the survey
        /// methods read a different response type; errors map to the same texts.
        /// </summary>
        public async Task<SurveyQueryResponse> GetSurveyQueryAsync()
        {
            try
            {
                return new SurveyQueryResponse(await _userProfileRemoteRepository.GetSurveyQueryAsync());
            }

            catch (ApiException<MessageDTO> exc)
            {

                return new SurveyQueryResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new SurveyQueryResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new SurveyQueryResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new SurveyQueryResponse("Exception");
            }
        }

        /// <summary>
        /// Sends the SurveyVoteDTO and wraps the repository's reply in a SurveyQueryResponse, like
        /// GetSurveyQueryAsync.
        /// </summary>
        public async Task<SurveyQueryResponse> SetSurveyVoteAsync(SurveyVoteDTO dto)
        {
            try
            {
                return new SurveyQueryResponse(await _userProfileRemoteRepository.SetSurveyVoteAsync(dto));
            }

            catch (ApiException<MessageDTO> exc)
            {

                return new SurveyQueryResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new SurveyQueryResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new SurveyQueryResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new SurveyQueryResponse("Exception");
            }
        }

        /// <summary>
        /// Delegates to the repository's SetLikeItVoteAsync and returns a UserProfileResponse with
        /// the usual error mapping.
        /// </summary>
        public async Task<UserProfileResponse> SetLikeItVote(LikeItVoteDTO dto)
        {
            try
            {
                return new UserProfileResponse(await _userProfileRemoteRepository.SetLikeItVoteAsync(dto));
            }

            catch (ApiException<MessageDTO> exc)
            {

                return new UserProfileResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new UserProfileResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new UserProfileResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new UserProfileResponse("Exception");
            }
        }

        /// <summary>
        /// Sends the ProfileOptionDTO as given and wraps the reply in a UserProfileResponse.
        /// </summary>
        public async Task<UserProfileResponse> SetProfileOptionsAsync(ProfileOptionDTO dto)
        {
            try
            {
                return new UserProfileResponse(await _userProfileRemoteRepository.SetProfileOptionsAsync(dto));
            }

            catch (ApiException<MessageDTO> exc)
            {

                return new UserProfileResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new UserProfileResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new UserProfileResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new UserProfileResponse("Exception");
            }
        }

        /// <summary>
        /// paperID goes to the repository without any range check here, so any int, including zero
        /// or a negative value, is sent. Whatever the server does with it comes back through the
        /// usual response or error texts.
        /// </summary>
        public async Task<UserProfileResponse> GetPaperOptionsAsync(int paperID)
        {
            try
            {
                return new UserProfileResponse(await _userProfileRemoteRepository.GetPaperOptionsAsync(paperID));
            }

            catch (ApiException<MessageDTO> exc)
            {

                return new UserProfileResponse(exc.Message);
            }
            catch (ApiException exc)
            {
                if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
                return new UserProfileResponse("Not authorized.");
            }
            catch (TimeoutRejectedException)
            {
                return new UserProfileResponse("TimeOutException");
            }
            catch (Exception)
            {
                return new UserProfileResponse("Exception");
            }
        }
    }
}
