/*
 * Reads and writes the pages of flash cards through the shared AppDbContext, following the same
 * pattern as the folder repository: no-tracking lists that treat a set DeletedDate as trash,
 * tracked lookups by id, and add, update and remove calls that only stage changes until the
 * context is saved.
 */
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class FlashCardPageRepository : BaseRepository, IFlashCardPageRepository
    {
        public FlashCardPageRepository(AppDbContext context) : base(context)
        { }

        /// <summary>
        /// Pages through all pages, trashed ones included, newest first unless ascendant; ordering,
        /// Skip and Take run in memory, so index 1 with range 5 returns the 6th to 10th items.
        /// </summary>
        public IEnumerable<FlashCardPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<FlashCardPage> source = _context.FlashCardPages.AsNoTracking();

            if (source == null)
                return null;

            IEnumerable<FlashCardPage> temp = null;

            if (!ascendant)
                temp = source.OrderByDescending(p => p.CreationDate);
            else
                temp = source.OrderBy(p => p.CreationDate);

            return temp.Skip(index * range).Take(range);
        }

        public IEnumerable<FlashCardPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<FlashCardPage> source = _context.FlashCardPages.AsNoTracking();

            if (source == null)
                return null;

            IEnumerable<FlashCardPage> temp = null;

            if (!ascendant)
                temp = source.OrderByDescending(p => p.LastUpdatedDate);
            else
                temp = source.OrderBy(p => p.LastUpdatedDate);

            return temp.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Pages of one flash card, either the trashed or the live ones depending on trash.
        /// </summary>
        public IEnumerable<FlashCardPage> ListOrderedByPageFromParentId(string id, bool trash)
        {
            IEnumerable<FlashCardPage> temp = null;

            if (trash)
                temp = _context.FlashCardPages.AsNoTracking().Where(p => p.FlashCardId == id && p.DeletedDate != null);
            else
                temp = _context.FlashCardPages.AsNoTracking().Where(p => p.FlashCardId == id && p.DeletedDate == null);

            if (temp == null)
                return null;

            // Fronts sort first: IsBack true maps to 1, while false or null map to 0. The
            // in-memory sort is stable, so pages on the same side keep their query order.
            return temp.OrderBy(p => p.IsBack == true ? 1 : 0);
        }

        public IEnumerable<string> ListAllIds()
        {
            return _context.FlashCardPages.AsNoTracking().Select(p => p.Id);
        }

        public async Task<FlashCardPage> GetByIdAsync(string id)
        {
            return await _context.FlashCardPages.FindAsync(id);
        }

        /// <summary>
        /// Copies the page, assigns a new GUID string only when copy has no Id, stamps both dates
        /// from the caller and stages the insert; nothing is written before the context saves.
        /// </summary>
        public async Task<FlashCardPage> AddAsync(FlashCardPage copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
                return null;

            var item = new FlashCardPage(copy);

            if (string.IsNullOrEmpty(copy.Id))
                item.Id = Guid.NewGuid().ToString(); 

            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;

            await _context.FlashCardPages.AddAsync(item);

            return item;
        }

        /// <summary>
        /// Overwrites layout, ownership, image and trash fields on the stored page, keeping Id and
        /// CreationDate; returns null when copy is null or the id is unknown.
        /// </summary>
        public async Task<FlashCardPage> UpdateAsync(string id, FlashCardPage copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
                return null;

            var item = await _context.FlashCardPages.FindAsync(id);

            if (item != null)
            {
                item.IsBack = copy.IsBack;
                item.LandscapeMode = copy.LandscapeMode;
                item.Height = copy.Height;
                item.Width = copy.Width;
                item.PaperId = copy.PaperId;
                item.PageId = copy.PageId;
                item.DeletedDate = copy.DeletedDate;
                item.FlashCardId = copy.FlashCardId;
                item.AlertId = copy.AlertId;
                item.BlobImageId = copy.BlobImageId;

                item.LastUpdatedDate = updatedAt;
                // Marks every column modified, so all are written on save.
                _context.FlashCardPages.Update(item);
            }

            return item;
        }

        /// <summary>
        /// Hard delete staged on the context, as opposed to setting DeletedDate; returns null when
        /// no page has that id.
        /// </summary>
        public async Task<FlashCardPage> RemoveAsync(string id)
        {
            var item = await _context.FlashCardPages.FindAsync(id);
            if (item != null)
                _context.FlashCardPages.Remove(item);

            return item;
        }
    }
}
