using http_shared.Domain.Services;
using sync_shared.Domain.Remote.Extension;
using sync_shared.Services.OpenAPI.v4;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Remote.Extension
{
    /// <summary>
    /// The default folder of a colour, asked of the extension API (v4); the answer's Id is the
    /// server's folder.
    /// </summary>
    public class DefaultFolderRemoteRepository : IDefaultFolderRemoteRepository
    {
        private readonly ExtensionAPI _extensionAPI;

        public DefaultFolderRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount)
        {
            // Built from the account's token refresh, HTTP client and policy, like the other
            // remote repositories.
            _extensionAPI = new ExtensionAPI(baseUrl, httpClientAccount.RefreshTokenOfApiAsync, httpClientAccount.IdentityHttpClient, httpClientAccount.HttpPolicyAsync);
        }

        public Task<LastUpdateDTO> GetDefaultNoteFolderAsync(ColorFolderDTO dto)
        {
            // The three folder kinds share one call; only the kind name differs, so it must match
            // the server's name for that kind.
            return _extensionAPI.GetDefaultFolderAsync("Note", dto);
        }

        public Task<LastUpdateDTO> GetDefaultCardFolderAsync(ColorFolderDTO dto)
        {
            return _extensionAPI.GetDefaultFolderAsync("Card", dto);
        }

        public Task<LastUpdateDTO> GetDefaultFlashCardFolderAsync(ColorFolderDTO dto)
        {
            return _extensionAPI.GetDefaultFolderAsync("FlashCard", dto);
        }
    }

    /// <summary>
    /// The user's profile, scan CRM, survey and votes on the extension API (v4).
    /// </summary>
    public class UserProfileRemoteRepository : IUserProfileRemoteRepository
    {
        private readonly ExtensionAPI _extensionAPI;

        public UserProfileRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount)
        {
            _extensionAPI = new ExtensionAPI(baseUrl, httpClientAccount.RefreshTokenOfApiAsync, httpClientAccount.IdentityHttpClient, httpClientAccount.HttpPolicyAsync);
        }

        public Task<UserProfileDTO> GetUserProfileAsync()
        {
            return _extensionAPI.GetUserProfileAsync();
        }

        /// <summary>
        /// Each setter sends its DTO to the same profile call under a section name; the bool is the
        /// API's answer.
        /// </summary>
        public Task<bool> SetFirstScanCRMAsync(FirstScanDTO dto)
        {
            return _extensionAPI.SetUserProfileAsync("FirstScanCRM", dto);
        }

        public Task<bool> SetLastScanCRMAsync(LastScanDTO dto)
        {
            return _extensionAPI.SetUserProfileAsync("LastScanCRM", dto);
        }

        public Task<SurveyQueryDTO> GetSurveyQueryAsync()
        {
            return _extensionAPI.GetSurveyQueryAsync();
        }

        public Task<bool> SetSurveyVoteAsync(SurveyVoteDTO dto)
        {
            return _extensionAPI.SetUserProfileAsync("SurveyVote", dto);
        }

        public Task<bool> SetLikeItVoteAsync(LikeItVoteDTO dto)
        {
            return _extensionAPI.SetUserProfileAsync("LikeItVote", dto);
        }

        public Task<bool> SetProfileOptionsAsync(ProfileOptionDTO dto)
        {
            return _extensionAPI.SetUserProfileAsync("ProfileOptions", dto);
        }

        public Task<PaperNameDTO> GetPaperOptionsAsync(int parperID)
        {
            // parperID is sent as is to ask for that paper's name and options.
            return _extensionAPI.GetPaperOptionsAsync(parperID);
        }
    }
}
