/*
 * Reads and stages changes for CardFolder rows through the base repository's _context. Read
 * methods filter on soft deletion (a non-null DeletedDate marks a trashed folder), parent, note
 * event or color, and return untracked, lazily run sequences. AddAsync, UpdateAsync and
 * RemoveAsync only change what the context tracks, so nothing reaches the database until that
 * context saves changes.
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
    public class CardFolderRepository : BaseRepository, ICardFolderRepository
    {
        public CardFolderRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Pages folders by creation date, newest first unless ascendant is true. Because list is
        /// typed IEnumerable, OrderBy, Skip and Take are LINQ to Objects calls, so all rows are
        /// read when the result is enumerated and sorting and paging run in memory. index is
        /// zero-based: index 2 with range 10 skips 20 folders and yields the next 10.
        /// </summary>
        public IEnumerable<CardFolder> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {

            IEnumerable<CardFolder> list = _context.CardFolders.AsNoTracking();

            if (list == null)
            {
                return null;
            }

            IEnumerable<CardFolder> items = null;

            if (!ascendant)
            {
                items = list.OrderByDescending(p => p.CreationDate);
            }
            else
            {
                items = list.OrderBy(p => p.CreationDate);
            }


            return items.Skip((index) * range).Take(range);

        }

        /// <summary>
        /// Same paging as ListOrderedByCreationDate, keyed on LastUpdatedDate.
        /// </summary>
        public IEnumerable<CardFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<CardFolder> list = _context.CardFolders.AsNoTracking();
            if (list == null)
            {
                return null;
            }
            IEnumerable<CardFolder> items = null;
            if (!ascendant)
            {

                items = list.OrderByDescending(p => p.LastUpdatedDate);
            }
            else
            {
                items = list.OrderBy(p => p.LastUpdatedDate);
            }


            return items.Skip((index) * range).Take(range);
        }

        public IEnumerable<CardFolder> ListNotOrderedParentCardFolders()
        {
            return _context.CardFolders.AsNoTracking().Where(p => p.ParentFolderId == null && p.DeletedDate == null);
        }

        /// <summary>
        /// Only direct children. A null parentId matches top-level folders, because EF Core
        /// translates equality with a null parameter to IS NULL.
        /// </summary>
        public IEnumerable<CardFolder> ListNotOrdereredSubCardFolders(string parentId)
        {
            return _context.CardFolders.AsNoTracking().Where(p => p.ParentFolderId == parentId && p.DeletedDate == null);
        }
        public IEnumerable<CardFolder> ListNotOrderedParentColorCardFolders()
        {
            return _context.CardFolders.AsNoTracking().Where(p => p.ParentFolderId == null && p.DeletedDate == null && p.ColorValue != null);
        }

        /// <summary>
        /// trash switches from live folders of the note event to soft-deleted ones; the two results
        /// never overlap.
        /// </summary>
        public IEnumerable<CardFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false)
        {
            if (trash)
            {
                return _context.CardFolders.AsNoTracking().Where(p => p.NoteEventId == noteeventid && p.DeletedDate != null);

            }
            return _context.CardFolders.AsNoTracking().Where(p => p.NoteEventId == noteeventid && p.DeletedDate == null);

        }

        /// <summary>
        /// Top-level folders changed at or after startDate. The first filter runs in the database;
        /// the date filter runs in memory on the rows it returns, since list is typed IEnumerable.
        /// </summary>
        public IEnumerable<CardFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false)
        {
            IEnumerable<CardFolder> list = null;
            if (trash)
            {
                list = _context.CardFolders.AsNoTracking().Where(p => p.DeletedDate != null && p.ParentFolderId == null);
            }
            else
            {
                list = _context.CardFolders.AsNoTracking().Where(p => p.DeletedDate == null && p.ParentFolderId == null);
            }
            if (list == null)
            {
                return null;
            }
            return list.Where(p => startDate <= p.LastUpdatedDate);
        }

        public IEnumerable<string> ListAllTitles()
        {
            return _context.CardFolders.Select(p => p.Title).AsNoTracking();
        }

        public IEnumerable<string> ListAllIds()
        {
            return _context.CardFolders.Select(p => p.Id).AsNoTracking();

        }

        /// <summary>
        /// Unlike the list methods, this returns a tracked instance (reusing one the context
        /// already holds), so edits to it are saved with the context; null if the id is unknown.
        /// </summary>
        public async Task<CardFolder> GetByIdAsync(string id)
        {
            return await _context.CardFolders.FindAsync(id);
        }
        public async Task<CardFolder> GetAnyNoteEventAsync(string noteeventid)
        {
            return await _context.CardFolders.FirstOrDefaultAsync(p => p.NoteEventId == noteeventid && p.DeletedDate == null);
        }

        /// <summary>
        /// Newest top-level folder with this color, trashed ones included since DeletedDate is not
        /// checked; ordering runs in memory and the result is wrapped in an already finished task.
        /// </summary>
        public async Task<CardFolder> FindByColorAsync(int color)
        {
            IEnumerable<CardFolder> list = null;
            list = _context.CardFolders.Where(p => p.ColorValue == color && p.ParentFolderId == null);
            IEnumerable<CardFolder> orderedlist = null;
            if (list != null)
            {
                orderedlist = list.OrderByDescending(p => p.CreationDate);
            }
            else
            {
                return null;
            }
            return await Task.FromResult(orderedlist.FirstOrDefault());


        }

        /// <summary>
        /// Stages a new entity built from copy, so the caller's instance stays untracked. A null or
        /// empty Id gets a fresh GUID string; the passed dates replace any dates copy carried.
        /// </summary>
        public async Task<CardFolder> AddAsync(CardFolder copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = new CardFolder((CardFolderDTO)copy);
            if (string.IsNullOrEmpty(copy.Id))
            {
                item.Id = System.Guid.NewGuid().ToString();
            }
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;
            await _context.CardFolders.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Copies editable fields onto the tracked folder; Id and CreationDate are kept and
        /// LastUpdatedDate comes from updatedAt. Returns null if copy is null or the id is unknown.
        /// </summary>
        public async Task<CardFolder> UpdateAsync(string id, CardFolder copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = await _context.CardFolders.FindAsync(id);
            if (item != null)
            {
                item.Title = copy.Title;
                item.ColorValue = copy.ColorValue;
                item.CardsCount = copy.CardsCount;
                item.Revised = copy.Revised;
                item.OnRevised = copy.OnRevised;
                item.NotRevised = copy.NotRevised;
                item.NotActivated = copy.NotActivated;
                item.DeletedDate = copy.DeletedDate;
                item.ParentFolderId = copy.ParentFolderId;
                item.NoteEventId = copy.NoteEventId;
                item.TrackerJson = copy.TrackerJson;
                item.LastUpdatedDate = updatedAt;
                // Update marks every property modified, so all columns are written on save.
                _context.CardFolders.Update(item);
            }
            return item;
        }

        /// <summary>
        /// Hard delete, unlike trashing through DeletedDate; returns the removed folder or null.
        /// </summary>
        public async Task<CardFolder> RemoveAsync(string id)
        {
            var item = await _context.CardFolders.FindAsync(id);
            if (item != null)
            {
                _context.CardFolders.Remove(item);
            }
            return item;
        }
    }
}
