/*
 * Declares asynchronous lookups of the default note, card and flash card folders. Each lookup
 * takes a ColorFolderDTO and returns a LastUpdateResponse.
 */
using sync_shared.Services.OpenAPI.v4;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services.Extension
{
    public interface IDefaultFolderService
    {
        Task<sync_shared.Domain.Services.Communication.LastUpdateResponse> GetDefaultNoteFolderAsync(ColorFolderDTO dto);
        Task<sync_shared.Domain.Services.Communication.LastUpdateResponse> GetDefaultCardFolderAsync(ColorFolderDTO dto);
        Task<sync_shared.Domain.Services.Communication.LastUpdateResponse> GetDefaultFlashCardFolderAsync(ColorFolderDTO dto);
    }
}
