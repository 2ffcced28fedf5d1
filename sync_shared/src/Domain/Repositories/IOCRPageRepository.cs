/*
 * Declares the minimal storage contract for OCRPage records on top of ITableRepository<OCRPage>:
 * two paged listings, an id listing, and Task-based get, add, update and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface IOCRPageRepository : ITableRepository<OCRPage>
    {
        IEnumerable<OCRPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<OCRPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
       
        IEnumerable<String> ListAllIds();
        Task<OCRPage> GetByIdAsync(string id);
        /// <summary>
        /// Both createdAt and updateAt are supplied by the caller, so the record's dates come only
        /// from these arguments.
        /// </summary>
        Task<OCRPage> AddAsync(OCRPage copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<OCRPage> UpdateAsync(string id, OCRPage copy, DateTimeOffset updatedAt);
        Task<OCRPage> RemoveAsync(string id);
    }
}
