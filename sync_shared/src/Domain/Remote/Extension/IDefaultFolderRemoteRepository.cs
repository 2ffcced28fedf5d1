/*
 * Declares three remote lookups of default folders, one each for notes, cards and flash cards;
 * each sends a ColorFolderDTO and returns a LastUpdateDTO from the v4 OpenAPI types.
 */
using System.Threading.Tasks;
using sync_shared.Services.OpenAPI.v4;

namespace sync_shared.Domain.Remote.Extension
{
    public interface IDefaultFolderRemoteRepository
    {
        Task<LastUpdateDTO> GetDefaultNoteFolderAsync(ColorFolderDTO dto);
        Task<LastUpdateDTO> GetDefaultCardFolderAsync(ColorFolderDTO dto);
        Task<LastUpdateDTO> GetDefaultFlashCardFolderAsync(ColorFolderDTO dto);
    }
}
