/*
 * Reads and writes flash card folder rows through the shared AppDbContext, treating a folder with
 * a DeletedDate as trashed. List methods use no-tracking queries, while lookups by id or predicate
 * return entities the context tracks. AddAsync, UpdateAsync and RemoveAsync only stage changes, so
 * the caller must save the context for them to reach the database. Returned sequences are deferred
 * and run when enumerated, so the context must still be alive then.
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
    public class FlashCardFolderRepository : BaseRepository, IFlashCardFolderRepository
    {
        public FlashCardFolderRepository(AppDbContext context) : base(context)
        { }

        /// <summary>
        /// Pages through all folders, trashed ones included, newest first unless ascendant is true.
        /// Because source is typed as IEnumerable, the ordering, Skip and Take run in memory over
        /// every enumerated row.
        /// </summary>
        public IEnumerable<FlashCardFolder> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<FlashCardFolder> source = _context.FlashCardFolders.AsNoTracking();

            if (source == null)
                return null;

            IEnumerable<FlashCardFolder> temp = null;

            if (!ascendant)
                temp = source.OrderByDescending(p => p.CreationDate);
            else
                temp = source.OrderBy(p => p.CreationDate);

            // index is a zero-based page number: index 2 with range 10 skips 20 folders and
            // returns the 21st to 30th.
            return temp.Skip(index * range).Take(range);
        }

        public IEnumerable<FlashCardFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<FlashCardFolder> source = _context.FlashCardFolders.AsNoTracking();

            if (source == null)
                return null;

            IEnumerable<FlashCardFolder> temp = null;

            if (!ascendant)
                temp = source.OrderByDescending(p => p.LastUpdatedDate);
            else
                temp = source.OrderBy(p => p.LastUpdatedDate);

            return temp.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Top-level folders (no parent) that are not trashed, in whatever order the database
        /// returns them.
        /// </summary>
        public IEnumerable<FlashCardFolder> ListNotOrderedParentFlashCardFolders()
        {
            return _context.FlashCardFolders.AsNoTracking().Where(p => p.ParentFolderId == null && p.DeletedDate == null);
        }

        public IEnumerable<FlashCardFolder> ListNotOrderedSubFlashCardFolders(string parentId)
        {
            return _context.FlashCardFolders.AsNoTracking().Where(p => p.ParentFolderId == parentId && p.DeletedDate == null);
        }

        /// <summary>
        /// Non-trashed folders that have an alert, newest created first; the sort runs in memory.
        /// </summary>
        public IEnumerable<FlashCardFolder> ListOrderedByCreationDateWithReminders()
        {
            IEnumerable<FlashCardFolder> temp = null;

            temp = _context.FlashCardFolders.AsNoTracking().Where(p => p.AlertId != null && p.DeletedDate == null);

            if (temp == null)
                return null;

            return temp.OrderByDescending(p => p.CreationDate);
        }

        public IEnumerable<FlashCardFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false)
        {
            if (trash)
                return _context.FlashCardFolders.AsNoTracking().Where(p => p.NoteEventId == noteeventid && p.DeletedDate != null);
            else
                return _context.FlashCardFolders.AsNoTracking().Where(p => p.NoteEventId == noteeventid && p.DeletedDate == null);
        }

        public IEnumerable<FlashCardFolder> ListNotOrderedParentColorFlashCardFolders()
        {
            return _context.FlashCardFolders.AsNoTracking().Where(p => p.ParentFolderId == null && p.DeletedDate == null && p.ColorValue != null);
        }

        /// <summary>
        /// Folders changed at or after startDate. In trash mode only top-level deleted folders
        /// qualify, so deleted subfolders are left out; otherwise every live folder at any depth is
        /// a candidate.
        /// </summary>
        public IEnumerable<FlashCardFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false)
        {
            IEnumerable<FlashCardFolder> temp = null;

            if (trash)
                temp = _context.FlashCardFolders.AsNoTracking().Where(p => p.DeletedDate != null && p.ParentFolderId == null);
            else
                temp = _context.FlashCardFolders.AsNoTracking().Where(p => p.DeletedDate == null);

            if (temp == null)
                return null;

            // Inclusive and applied in memory: a folder updated exactly at startDate is returned.
            return temp.Where(p => startDate <= p.LastUpdatedDate);
        }

        /// <summary>
        /// Tracked, non-trashed folder with SessionIndex set; with several matches, which one comes
        /// back is not fixed because no order is given.
        /// </summary>
        public async Task<FlashCardFolder> GetAnyRevisedAsync()
        {
            return await _context.FlashCardFolders.FirstOrDefaultAsync(p => p.SessionIndex != null && p.DeletedDate == null);
        }

        public IEnumerable<string> ListAllIds()
        {
            return _context.FlashCardFolders.AsNoTracking().Select(p => p.Id);
        }

        /// <summary>
        /// Newest top-level folder with this color; trashed folders are not excluded and the result
        /// is tracked.
        /// </summary>
        public async Task<FlashCardFolder> FindByColorAsync(int color)
        {
            IEnumerable<FlashCardFolder> temp = null;
            temp = _context.FlashCardFolders.Where(p => p.ColorValue == color && p.ParentFolderId == null);

            IEnumerable<FlashCardFolder> result = null;
            if (temp != null)
                result = temp.OrderByDescending(p => p.CreationDate);
            else
                return null;

            // The query runs synchronously; Task.FromResult only wraps the result for the async
            // signature.
            return await Task.FromResult(result.FirstOrDefault());
        }

        public async Task<FlashCardFolder> GetByIdAsync(string id)
        {
            return await _context.FlashCardFolders.FindAsync(id);
        }

        /// <summary>
        /// Runs synchronously and also matches trashed folders; returns null when no folder has
        /// that alert.
        /// </summary>
        public FlashCardFolder GetByAlertIdAsync(string alertid)
        {
            return _context.FlashCardFolders.FirstOrDefault(p => p.AlertId == alertid);
        }

        public async Task<FlashCardFolder> GetAnyNoteEventAsync(string noteeventid)
        {
            return await _context.FlashCardFolders.FirstOrDefaultAsync(p => p.NoteEventId == noteeventid && p.DeletedDate == null );
        }

        public async Task<FlashCardFolder> AddAsync(FlashCardFolder copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
                return null;

            var item = new FlashCardFolder(copy);

            // A new GUID string is assigned only when copy has no Id, so a caller can supply its
            // own id.
            if (string.IsNullOrEmpty(copy.Id))
                item.Id = Guid.NewGuid().ToString();

            // Both timestamps come from the caller and override anything taken from copy.
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;

            // Only marks the entity as Added; the row is written when the context saves.
            await _context.FlashCardFolders.AddAsync(item);

            return item;
        }

        /// <summary>
        /// Overwrites the stored folder's content and session fields from copy, leaving Id and
        /// CreationDate untouched. Returns null if copy is null or the id is unknown; a soft delete
        /// is done by passing a copy with DeletedDate set.
        /// </summary>
        public async Task<FlashCardFolder> UpdateAsync(string id, FlashCardFolder copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
                return null;

            var item = await _context.FlashCardFolders.FindAsync(id);

            if (item != null)
            {
                item.Title = copy.Title;
                item.ColorValue = copy.ColorValue;
                item.FlashCardsCount = copy.FlashCardsCount;
                item.Revised = copy.Revised;
                item.NotRevised = copy.NotRevised;
                item.DeletedDate = copy.DeletedDate;
                item.ParentFolderId = copy.ParentFolderId;
                item.NoteEventId = copy.NoteEventId;
                item.AlertId = copy.AlertId;

                // session

                item.SessionIndex = copy.SessionIndex;
                item.SessionAt = copy.SessionAt;
                item.SessionScore = copy.SessionScore;
                item.SessionFullyLearnt = copy.SessionFullyLearnt;
                item.SessionCurrentCount = copy.SessionCurrentCount;
                item.SessionMaxCard = copy.SessionMaxCard;
                item.SessionTrackerJson = copy.SessionTrackerJson;
                item.SessionCurrentLearnt = copy.SessionCurrentLearnt;

                item.LastUpdatedDate = updatedAt;
                // Marks the whole entity as modified, so every column is written on save.
                _context.FlashCardFolders.Update(item);
            }

            return item;
        }

        /// <summary>
        /// Hard delete, unlike setting DeletedDate: the row is staged for removal and gone once the
        /// context saves. Returns null if the id is unknown.
        /// </summary>
        public async Task<FlashCardFolder> RemoveAsync(string id)
        {
            var item = await _context.FlashCardFolders.FindAsync(id);
            if (item != null)
                _context.FlashCardFolders.Remove(item);

            return item;
        }
    }
}
