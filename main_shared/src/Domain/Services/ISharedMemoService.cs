/*
 * Declares memo page access with the sync_shared OpenAPI v1 MemoPageDTO: fetch one by id, list
 * all, and update or delete in batches, where each batch call takes a sequence of pages and
 * returns a sequence.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using main_shared.Domain.Models;
using main_shared.ModelsDTO;

namespace main_shared.Domain.Services
{
    public interface ISharedMemoService
    {
        Task<sync_shared.Services.OpenAPI.v1.MemoPageDTO> GetByIdAsync(string memoPageId);
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.MemoPageDTO>> ListOfAllMemos();
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.MemoPageDTO>> UpdateMemo(IEnumerable<sync_shared.Services.OpenAPI.v1.MemoPageDTO> item);
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.MemoPageDTO>> DeleteMemo(IEnumerable<sync_shared.Services.OpenAPI.v1.MemoPageDTO> memosToDelete);
    }
}
