/*
 * Declares OCR page access built on ISyncService, with paged listings by creation or updated date
 * and async get, add, update and delete by id, each returning an OCRPage.
 */
using sync_shared.Domain.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface IOCRPageService : ISyncService
    {
        IEnumerable<OCRPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<OCRPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);

        Task<OCRPage> GetByIdAsync(string id);

        Task<OCRPage> AddAsync(OCRPage item);

        Task<OCRPage> UpdateAsync(string id, OCRPage copy);

        Task<OCRPage> DeleteAsync(string id);
    }
}
