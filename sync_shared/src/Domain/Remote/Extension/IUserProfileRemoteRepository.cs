/*
 * Declares the remote user-profile calls over v4 OpenAPI types: fetching the profile and a survey
 * query, looking up paper options by id, and setters that each send one DTO and return a bool.
 */
using System.Threading.Tasks;

using sync_shared.Services.OpenAPI.v4;

namespace sync_shared.Domain.Remote.Extension
{
    public interface IUserProfileRemoteRepository
    {
        Task<UserProfileDTO> GetUserProfileAsync();
        Task<bool> SetFirstScanCRMAsync(FirstScanDTO dto);
        Task<bool> SetLastScanCRMAsync(LastScanDTO dto);
        Task<SurveyQueryDTO> GetSurveyQueryAsync();
        Task<bool> SetSurveyVoteAsync(SurveyVoteDTO dto);
        Task<bool> SetLikeItVoteAsync(LikeItVoteDTO dto);
        Task<bool> SetProfileOptionsAsync(ProfileOptionDTO dto);
        /// <summary>
        /// The paper id is passed as an int named parperID, unlike the string ids used by the blob
        /// token calls.
        /// </summary>
        Task<PaperNameDTO> GetPaperOptionsAsync(int parperID);
    }
}
