/*
 * Reads and writes Note rows through the context inherited from BaseRepository, treating a
 * non-null DeletedDate as the mark of a note in the trash. Most queries take a trash flag that
 * selects either deleted or live notes, never both. They return deferred no-tracking sequences
 * that run only when the caller enumerates them, so the context must still be alive then. Key
 * lookups return tracked entities, and AddAsync, UpdateAsync and RemoveAsync only stage changes
 * that reach the database when the context's changes are saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Models;
using sync_shared.Services.OpenAPI.v1;
using sync_shared.Persistences.Contexts;
using sync_shared.Domain.Models.Search;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class NoteRepository : BaseRepository, INoteRepository
    {
        public NoteRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Pages over every note, trashed ones included. AsEnumerable switches to in-memory LINQ,
        /// so all notes are loaded before sorting and paging. Index is zero-based: index 2 with
        /// range 10 skips 20 notes and returns the 21st to 30th, newest first unless ascendant is
        /// true.
        /// </summary>
        public IEnumerable<Note> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            var items = _context.Notes
                .AsNoTracking()?
                .AsEnumerable();
            if (items == null)
            {
                return null;
            }
            IEnumerable<Note>? list = null;
            if (ascendant == false)
                list = items.OrderByDescending(p => p.CreationDate);
            else
                list = items.OrderBy(p => p.CreationDate);
            return
                list.Skip(((int)index) * range)
                .Take(range);
        }

        /// <summary>
        /// Pages by LastUpdatedDate; with includeTrash false, only notes whose DeletedDate is null
        /// are kept.
        /// </summary>
        public IEnumerable<Note> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true)
        {
            IEnumerable<Note>? items = null;
            if (includeTrash)
            {
                items = _context.Notes
                    .AsNoTracking();
            }
            else
            {
                items = _context.Notes
                        .Where(p => p.DeletedDate == null)
                        .AsNoTracking();
            }

            if (items == null)
            {
                return null;
            }
            // The Where above runs in the database, but because items is typed IEnumerable, the
            // ordering, Skip and Take run in memory on the filtered rows.
            IEnumerable<Note>? list = null;
            if (ascendant == false)
                list = items.OrderByDescending(p => p.LastUpdatedDate);
            else
                list = items.OrderBy(p => p.LastUpdatedDate);
            return
                list.Skip(((int)index) * range)
                .Take(range);
        }

        public IEnumerable<Note> ListByParentIdAsync(string id, bool trash)
        {
            if (trash)
            {
                return _context.Notes
                    .Where(p => p.NoteFolderId == id && p.DeletedDate != null)
                    .AsNoTracking();
            }
            return _context.Notes
                .Where(p => p.NoteFolderId == id && p.DeletedDate == null)
                .AsNoTracking();
        }

        /// <summary>
        /// Only Ids are selected, and since list is typed IEnumerable, Count enumerates them in
        /// memory rather than sending a count query.
        /// </summary>
        public int AllCount(string folderid, bool trash = false)
        {
            IEnumerable<string>? list = null;
            if (trash)
            {
                list = _context.Notes
                    .Where(p => p.NoteFolderId == folderid && p.DeletedDate != null)
                    .Select(p => p.Id)
                    .AsNoTracking();
            }
            else
            {
                list = _context.Notes
                    .Where(p => p.NoteFolderId == folderid && p.DeletedDate == null)
                    .Select(p => p.Id)
                    .AsNoTracking();
            }
            int ret = 0;
            if (list != null)
            {
                ret = list.Count();
            }

            return ret;
        }

        /// <summary>
        /// Returns every deleted or every live note, newest creation first, with no paging; the
        /// filter runs in the database and the sort in memory.
        /// </summary>
        public IEnumerable<Note> ListOrderedByCreationDateDesc(bool trash)
        {
            IEnumerable<Note>? items = null;
            if (trash)
            {
                items = _context.Notes
                    .Where(p => p.DeletedDate != null)
                    .AsNoTracking();
            }
            else
            {
                items = _context.Notes
                    .Where(p => p.DeletedDate == null)
                    .AsNoTracking();
            }
            if (items == null)
            {
                return null;
            }
            else
            {
                return items.OrderByDescending(p => p.CreationDate);
            }
        }


        /// <summary>
        /// Results come back in whatever order the database returns them.
        /// </summary>
        public IEnumerable<Note> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false)
        {
            if (trash)
            {
                return _context.Notes
                    .Where(p => p.NoteEventId == noteeventid && p.DeletedDate != null)
                    .AsNoTracking();
            }
            return _context.Notes
                .Where(p => p.NoteEventId == noteeventid && p.DeletedDate == null)
                .AsNoTracking();
        }

        /// <summary>
        /// Projects live notes into SearchItem rows tagged TableTypeDef.Note, so only the listed
        /// columns are read and no Note entities are built.
        /// </summary>
        public IEnumerable<SearchItem> ListAllForSearch()
        {
            return _context.Notes
                .Where(p => p.DeletedDate == null)
                .Select(p => new SearchItem()
                {
                    Id = p.Id,
                    Title = p.Title,
                    Type = TableTypeDef.Note,
                    CreationDate = p.CreationDate,
                    ColorValue = p.ColorValue,
                    PagesCount = p.PagesCount,
                    ParentFolderId = p.NoteFolderId,
                    NoteEventId = p.NoteEventId
                }).AsNoTracking();
        }

        /// <summary>
        /// Returns full live notes updated strictly after startDate, oldest update first, at most
        /// range of them. A note whose LastUpdatedDate equals startDate is left out. Sorting and
        /// Take run in memory after the database filter.
        /// </summary>
        public IEnumerable<Note> ListAllTitles(DateTimeOffset startDate, int range)
        {
            IEnumerable<Note>? list = null;
            list = _context.Notes
                    .Where(p => p.DeletedDate == null)
                    .AsNoTracking();
            if (list == null)
            {
                return null;
            }
            var list2 =
                list.Where(p => startDate < p.LastUpdatedDate)
                .OrderBy(p => p.LastUpdatedDate);
            if (list2 == null)
            {
                return null;
            }
            return list2.Take(range);
        }

        /// <summary>
        /// Includes deleted notes.
        /// </summary>
        public IEnumerable<string> ListAllIds()
        {
            return _context.Notes
                    .Select(p => p.Id)
                    .AsNoTracking();
        }

        /// <summary>
        /// Unlike the folder overload, the live count also requires a non-null NoteFolderId, while
        /// the trash count takes deleted notes from any folder or none.
        /// </summary>
        public int AllCount(bool trash = false)
        {
            IEnumerable<string>? list = null;
            if (trash)
            {
                list = _context.Notes.Where(p => p.DeletedDate != null)
                    .Select(p => p.Id)
                    .AsNoTracking();
            }
            else
            {
                list = _context.Notes.Where(p => p.DeletedDate == null && p.NoteFolderId != null)
                    .Select(p => p.Id)
                    .AsNoTracking();
            }
            int ret = 0;
            if (list != null)
            {
                ret = list.Count();
            }

            return ret;
        }

        /// <summary>
        /// Finds the newest note in parentId created strictly after startDate, or null. The date
        /// filter, sort and FirstOrDefault run synchronously in memory; Task.FromResult only wraps
        /// the finished result.
        /// </summary>
        public async Task<Note> GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId, bool trash = false)
        {
            IEnumerable<Note>? op = null;
            if (trash)
            {
                op = _context.Notes.Where(p => p.DeletedDate != null && p.NoteFolderId == parentId)
                    .AsNoTracking();
            }
            else
            {
                op = _context.Notes.Where(p => p.DeletedDate == null && p.NoteFolderId == parentId)
                    .AsNoTracking();
            }

            if (op == null)
            {
                return null;
            }
            return await Task
                .FromResult(op
                    .Where(p => startDate < p.CreationDate)
                    .OrderByDescending(p => p.CreationDate)
                    .FirstOrDefault());
        }

        /// <summary>
        /// Both folder and Id must match, so a note stored under another folder gives null.
        /// </summary>
        public async Task<Note> GetByNoteIdAsync(string folderid, string id)
        {
            return await _context.Notes.FirstOrDefaultAsync(p => p.NoteFolderId == folderid && p.Id == id);
        }

        /// <summary>
        /// No ordering is applied, so which matching note comes back is not fixed.
        /// </summary>
        public async Task<Note> GetAnyActiveAsync()
        {
            return await _context.Notes.FirstOrDefaultAsync(p => p.RevisionValue != 0 && p.DeletedDate == null);
        }

        /// <summary>
        /// Same as GetAnyActiveAsync but requires RevisionValue to be exactly 3.
        /// </summary>
        public async Task<Note> GetAnyRevisedAsync()
        {
            return await _context.Notes.FirstOrDefaultAsync(p => p.RevisionValue == 3 && p.DeletedDate == null);
        }

        public async Task<Note> GetAnyNoteEventAsync(string noteeventid)
        {
            return await _context.Notes.FirstOrDefaultAsync(p => p.NoteEventId == noteeventid && p.DeletedDate == null);
        }

        /// <summary>
        /// FindAsync checks entities already tracked by the context before querying and returns
        /// null for an unknown key; trashed notes are returned too.
        /// </summary>
        public async Task<Note> GetByIdAsync(string id)
        {
            return await _context.Notes.FindAsync(id);
        }

        /// <summary>
        /// Adds a new Note built from copy, not copy itself, and overwrites both dates with the
        /// passed values; a null copy gives null.
        /// </summary>
        public async Task<Note> AddAsync(Note copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
            {
                return null;
            }
            Note item = new(copy);
            // A GUID string is assigned only when copy has no Id; otherwise the Id set by the copy
            // constructor stays.
            if (string.IsNullOrEmpty(copy.Id))
            {
                item.Id = Guid.NewGuid().ToString();

            }
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;
            await _context.Notes.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Copies the listed fields onto the tracked note with that id, leaving Id and CreationDate
        /// as stored; returns null when copy is null or the id is unknown.
        /// </summary>
        public async Task<Note> UpdateAsync(string id, Note copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = await _context.Notes.FindAsync(id);
            if (item != null)
            {
                item.Title = copy.Title;
                item.GeoLocation = copy.GeoLocation;
                item.PagesCount = copy.PagesCount;
                item.ColorValue = copy.ColorValue;
                item.RevisionValue = copy.RevisionValue;
                item.Latitude = copy.Latitude;
                item.Longitude = copy.Longitude;
                // Copying DeletedDate lets an update move a note into or out of the trash.
                item.DeletedDate = copy.DeletedDate;
                item.NoteFolderId = copy.NoteFolderId;
                item.NoteEventId = copy.NoteEventId;
                item.OcrTitleId = copy.OcrTitleId;
                item.OcrDateId = copy.OcrDateId;
                item.HasAnnotation = copy.HasAnnotation;

                item.LastUpdatedDate = updatedAt;
                // Update marks every property of the entity as modified, so all columns are
                // written on save.
                _context.Notes.Update(item);
            }
            return item;
        }

        /// <summary>
        /// Stages a hard delete, unlike the soft delete done by setting DeletedDate; returns null
        /// if the id is unknown.
        /// </summary>
        public async Task<Note> RemoveAsync(string id)
        {
            var item = await _context.Notes.FindAsync(id);
            if (item != null)
            {
                _context.Notes.Remove(item);
            }

            return item;
        }
    }
}
