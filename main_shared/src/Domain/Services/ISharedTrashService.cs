/*
 * Declares RemoveAsync and RestoreAsync over trash items, each taking and returning a sequence of
 * HomeItemDTO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using main_shared.ModelsDTO;

namespace main_shared.Domain.Services
{
    public interface ISharedTrashService
    {
        Task<IEnumerable<HomeItemDTO>> RemoveAsync(IEnumerable<HomeItemDTO> trashItem);

        Task<IEnumerable<HomeItemDTO>> RestoreAsync(IEnumerable<HomeItemDTO> trashItem);
    }
}
