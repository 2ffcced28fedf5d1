/*
 * Declares asynchronous user-profile operations: reading the profile, recording the first and last
 * CRM scans, fetching a survey query, casting survey and like-it votes, setting profile options
 * and reading paper options. The paper lookup takes an integer ID, while the other calls take a
 * DTO or nothing. The two survey calls return a SurveyQueryResponse and the rest return a
 * UserProfileResponse.
 */
using System.Threading.Tasks;
using sync_shared.Services.OpenAPI.v4;

namespace sync_shared.Domain.Services.Extension
{
    public interface IUserProfileService
    {
        Task<sync_shared.Domain.Services.Communication.UserProfileResponse> GetUserProfileAsync();
        Task<sync_shared.Domain.Services.Communication.UserProfileResponse> SetFirstScanCRMAsync(FirstScanDTO dto);
        Task<sync_shared.Domain.Services.Communication.UserProfileResponse> SetLastScanCRMAsync(LastScanDTO dto);
        Task<sync_shared.Domain.Services.Communication.SurveyQueryResponse> GetSurveyQueryAsync();
        Task<sync_shared.Domain.Services.Communication.SurveyQueryResponse> SetSurveyVoteAsync(SurveyVoteDTO dto);
        Task<sync_shared.Domain.Services.Communication.UserProfileResponse> SetLikeItVote(LikeItVoteDTO dto);
        Task<sync_shared.Domain.Services.Communication.UserProfileResponse> SetProfileOptionsAsync(ProfileOptionDTO dto);
        Task<sync_shared.Domain.Services.Communication.UserProfileResponse> GetPaperOptionsAsync(int parperID);

    }
}
