/*
 * Reads and changes OCRPage rows through the context held by BaseRepository. The list methods
 * return pages of untracked rows sorted by a date. The get, update and remove methods work on
 * tracked entities found by primary key. Add, Update and Remove only stage changes on that
 * context, so nothing is written until the caller saves it.
 */
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    /// <summary>
    /// OCRPage Repository
    /// </summary>
    public class OCRPageRepository : BaseRepository, IOCRPageRepository
    {
        public OCRPageRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns one zero-based page, newest first unless ascendant is true: index 2 with range
        /// 10 skips 20 rows and yields rows 21 to 30. Because models is typed as IEnumerable, the
        /// sort, Skip and Take bind to LINQ to Objects and run in memory as the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<OCRPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<OCRPage> models = _context.OCRPages.AsNoTracking();
            if (models == null)
            {
                return null;
            }
            IEnumerable<OCRPage> orderedModels = null;
            if (!ascendant)
            {
                orderedModels = models.OrderByDescending(p => p.CreationDate);
            }
            else
            {
                orderedModels = models.OrderBy(p => p.CreationDate);
            }
            return orderedModels.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Same paging as ListOrderedByCreationDate, sorted by LastUpdatedDate instead.
        /// </summary>
        public IEnumerable<OCRPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<OCRPage> models = _context.OCRPages.AsNoTracking();
            if (models == null)
            {
                return null;
            }
            IEnumerable<OCRPage> orderedModels = null;
            if (!ascendant)
            {
                orderedModels = models.OrderByDescending(p => p.LastUpdatedDate);
            }
            else
            {
                orderedModels = models.OrderBy(p => p.LastUpdatedDate);
            }
            return orderedModels.Skip(index * range).Take(range);
        }

        public IEnumerable<string> ListAllIds()
        {
            return _context.OCRPages.AsNoTracking().Select(p => p.Id);
        }

        /// <summary>
        /// FindAsync checks entities the context already tracks before querying, and yields null
        /// when no row has this key.
        /// </summary>
        public async Task<OCRPage> GetByIdAsync(string id)
        {
            return await _context.OCRPages.FindAsync(id);
        }

        /// <summary>
        /// Returns null for a null copy. A new GUID string is assigned only when copy has no Id.
        /// Both dates always come from the arguments, not from copy.
        /// </summary>
        public async Task<OCRPage> AddAsync(OCRPage copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = new OCRPage((OCRPageDTO)copy);
            if (String.IsNullOrEmpty(copy.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;
            await _context.OCRPages.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Only OcrValue, OcrValidated, OcrType and the four bounds are copied, so Id and
        /// CreationDate stay as stored. Returns null when copy is null or no row has this id.
        /// </summary>
        public async Task<OCRPage> UpdateAsync(string id, OCRPage copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = await _context.OCRPages.FindAsync(id);
            if (item != null)
            {
                item.OcrValue = copy.OcrValue;
                item.OcrValidated = copy.OcrValidated;
                item.OcrType = copy.OcrType;
                item.Left = copy.Left;
                item.Top = copy.Top;
                item.Right = copy.Right;
                item.Bottom = copy.Bottom;
                item.LastUpdatedDate = updatedAt;
                _context.OCRPages.Update(item);
            }
            return item;
        }

        /// <summary>
        /// Returns the entity marked for deletion, or null if the id is unknown.
        /// </summary>
        public async Task<OCRPage> RemoveAsync(string id)
        {
            var entity = await _context.OCRPages.FindAsync(id);
            if (entity != null)
            {
                _context.OCRPages.Remove(entity);
            }
            return entity;
        }
    }
}
