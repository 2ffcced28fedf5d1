using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Services.OpenAPI.v1;
using sync_shared.Persistences.Contexts;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    /// <summary>
    /// NoteFolder Repository
    /// </summary>
    public class NoteFolderRepository : BaseRepository, INoteFolderRepository
    {
        /// <summary>
        /// NoteFolder context
        /// </summary>
        /// <param Name="context"> AppDbContext Instance </param>
        public NoteFolderRepository(AppDbContext context) : base(context)
        {

        }

        /// <summary>
        /// Lists all NoteFolders.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NoteFolder> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            // Query is built lazily on the context and is not tracked; nothing runs against SQLite
            // until the caller enumerates the result.
            IEnumerable<NoteFolder> gets = _context.NoteFolders.AsNoTracking();

            // A DbSet query is never null here, so this early return does not trigger in practice.
            if (gets == null) return null;
            IEnumerable<NoteFolder> result = null;

            //Order by descending or ascending
            if (!ascendant)
                result = gets.OrderByDescending(p => p.CreationDate);
            else
                result = gets.OrderBy(p => p.CreationDate);

            // number should skip
            int number = index * range;

            // Return with pagination
            return result.Skip(number).Take(range);
        }

        /// <summary>
        /// Lists all NoteFolders.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NoteFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            // Same paging as the creation-date listing, but keyed on LastUpdatedDate; rows with
            // equal dates have no secondary order, so page boundaries between them may shift.
            IEnumerable<NoteFolder> gets = _context.NoteFolders.AsNoTracking();

            if (gets == null) return null;
            IEnumerable<NoteFolder> result = null;

            //Order by descending or ascending
            if (!ascendant)
                result = gets.OrderByDescending(p => p.LastUpdatedDate);
            else
                result = gets.OrderBy(p => p.LastUpdatedDate);

            // number should skip
            int number = index * range;

            // Return with pagination
            return result.Skip(number).Take(range);
        }

        /// <summary>
        /// Lists all NoteFolder main parent.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NoteFolder> ListNotOrderedParentNoteFolders()
        {
            // Top-level folders are those with no parent; soft-deleted folders (DeletedDate set)
            // are excluded.
            return _context.NoteFolders.AsNoTracking().Where(p => p.ParentFolderId == null && p.DeletedDate == null);
        }

        /// <summary>
        /// Lists all NoteFolder parent with a color value not null.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NoteFolder> ListNotOrderedParentColorNoteFolders()
        {
            // Only top-level, non-deleted folders that carry a colour; folders with a null
            // ColorValue are left out.
            return _context.NoteFolders.AsNoTracking().Where(p => p.ParentFolderId == null && p.DeletedDate == null && p.ColorValue != null);
        }

        /// <summary>
        /// Lists all sub NoteFolders of a parent.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NoteFolder> ListNotOrdereredSubNoteFolders(string parentId)
        {
            // A null parentId compares as SQL IS NULL through EF Core, which would return
            // top-level folders instead of children.
            return _context.NoteFolders.AsNoTracking().Where(p => p.ParentFolderId == parentId && p.DeletedDate == null);
        }

        /// <summary>
        /// Lists all NoteFolders of a note event.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NoteFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false)
        {
            // trash true returns only soft-deleted folders of the event; false returns only live
            // ones. The two sets never overlap.
            if (trash)
                return _context.NoteFolders.AsNoTracking().Where(p => p.NoteEventId == noteeventid && p.DeletedDate != null);
            return _context.NoteFolders.AsNoTracking().Where(p => p.NoteEventId == noteeventid && p.DeletedDate == null);
        }

        /// <summary>
        /// Lists all NoteFolders after a date.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NoteFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false)
        {
            // Only top-level folders are considered in both branches; subfolders changed after the
            // date are not returned.
            IEnumerable<NoteFolder> gets = null;

            if (trash)
                gets = _context.NoteFolders.AsNoTracking().Where(p => p.DeletedDate != null && p.ParentFolderId == null);
            else
                gets = _context.NoteFolders.AsNoTracking().Where(p => p.DeletedDate == null && p.ParentFolderId == null);

            if (gets == null) return null;

            // The bound is inclusive: a folder updated exactly at startDate is returned.
            gets = gets.Where(p => startDate <= p.LastUpdatedDate);
            return gets;
        }

        /// <summary>
        /// Lists all Titles after a date (Optional).
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NoteFolder> ListAllTitles(DateTimeOffset startDate, int range)
        {
            IEnumerable<NoteFolder> gets = null;
            // Unlike the inclusive filter used for top-level folders, this one covers subfolders
            // too and uses a strict comparison.
            gets = _context.NoteFolders.AsNoTracking().Where(p => p.DeletedDate == null);

            if (gets == null) return null;

            // Strictly after startDate, oldest first, so a caller can pass the last returned
            // LastUpdatedDate as the next startDate; folders sharing that exact timestamp would
            // then be skipped.
            IEnumerable<NoteFolder> orderedgets = gets.Where(p => startDate < p.LastUpdatedDate).OrderBy(p => p.LastUpdatedDate);

            if (orderedgets == null) return null;

            // range caps the batch size; range 0 yields an empty sequence.
            return orderedgets.Take(range);
        }

        /// <summary>
        /// Lists all Ids.
        /// </summary>
        public IEnumerable<string> ListAllIds()
        {
            // Projects only the key column, so no full folder rows are loaded.
            return _context.NoteFolders.Select(p => p.Id).AsNoTracking();
        }

        /// <summary>
        /// Find the folder by its color value.
        /// </summary>
        /// <param Name="color"> Color to search </param>
        /// <returns> Entity found. </returns>
        public async Task<NoteFolder> FindByColorAsync(int color)
        {
            IEnumerable<NoteFolder> gets = null;

            // This query is tracked, unlike the listings, so the returned folder can be modified
            // and saved.
            gets = _context.NoteFolders.Where(p => p.ColorValue == color && p.ParentFolderId == null);

            IEnumerable<NoteFolder> get = null;
            
            if (gets != null)
                get = gets.OrderByDescending(p => p.CreationDate);
             else
                return null;

            // When several top-level folders share a colour, the most recently created one wins;
            // null when none match. The query runs synchronously despite the async signature.
            return await Task.FromResult(get.FirstOrDefault());
        }

        /// <summary>
        /// Find the folder by its title.
        /// </summary>
        /// <param Name="title"> Title to search </param>
        /// <returns> Entity found. </returns>
        public async Task<NoteFolder> FindByTitleAsync(string title)
        {
            // Matches top-level folders only and includes soft-deleted ones; with duplicate titles
            // the row returned is whichever SQLite yields first.
            return await _context.NoteFolders.FirstOrDefaultAsync(p => p.Title == title && p.ParentFolderId == null);
        }

        /// <summary>
        /// Get a entity by it id.
        /// </summary>
        /// <param Name="id"> id whose is to search </param>
        /// <returns> entity </returns>
        public async Task<NoteFolder> GetByIdAsync(string id)
        {
            // FindAsync checks entities already tracked by the context before querying the
            // database.
            return await _context.NoteFolders.FindAsync(id);
        }

        /// <summary>
        /// Get a entity by it noteeventid.
        /// </summary>
        /// <param Name="noteeventid"> note event id whose is to search </param>
        /// <returns> entity </returns>
        public async Task<NoteFolder> GetAnyNoteEventAsync(string noteeventid)
        {
            // Returns any one live folder of the event, with no ordering, or null.
            return await _context.NoteFolders.FirstOrDefaultAsync(p => p.NoteEventId == noteeventid && p.DeletedDate == null);
        }

        /// <summary>
        /// Save a new entity in the collection.
        /// </summary>
        /// <param Name="copy"> entity </param>
        /// <returns> entity </returns>
        public async Task<NoteFolder> AddAsync(NoteFolder copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            // A null input is reported as null rather than an exception.
            if (copy == null) return null;

            // The new entity is built from the DTO view of the input, so the caller's object is
            // not the one attached to the context.
            NoteFolder notefolder = new NoteFolder((NoteFolderDTO)copy);

            // A caller-supplied Id is kept so records synced from elsewhere keep their identity;
            // only missing or empty Ids get a fresh GUID.
            if (String.IsNullOrEmpty(copy.Id))
                notefolder.Id = System.Guid.NewGuid().ToString();

            // Timestamps come from the caller, not the clock, so synced records can keep their
            // original dates.
            notefolder.CreationDate = createdAt;
            notefolder.LastUpdatedDate = updateAt;

            // Only stages the insert; nothing is written until the context is saved.
            await _context.NoteFolders.AddAsync(notefolder);
            return notefolder;
        }

        /// <summary>
        /// Update a existent entity in the collection.
        /// </summary>
        /// <param Name="copy"> entity </param>
        /// <returns> entity </returns>
        public async Task<NoteFolder> UpdateAsync(string id, NoteFolder copy, DateTimeOffset updatedAt)
        {
            // Returns null both for a null copy and for an unknown id, so callers cannot tell the
            // two apart.
            if (copy == null) return null;

            NoteFolder get = await _context.NoteFolders.FindAsync(id);

            // Update the notefolder if it not null
            if (get != null)
            {
                // Copies every mutable field from copy; Id and CreationDate are never overwritten.
                get.Title = copy.Title;
                get.ColorValue = copy.ColorValue;
                get.NotesCount = copy.NotesCount;
                get.Revised = copy.Revised;
                get.OnRevised = copy.OnRevised;
                get.NotRevised = copy.NotRevised;
                get.NotActivated = copy.NotActivated;
                // Soft delete and restore go through this field: a copy with DeletedDate set moves
                // the folder to trash, null restores it.
                get.DeletedDate = copy.DeletedDate;
                get.ParentFolderId = copy.ParentFolderId;
                get.NoteEventId = copy.NoteEventId;
                get.TrackerJson = copy.TrackerJson;
                // LastUpdatedDate is taken from updatedAt, ignoring the value on copy.
                get.LastUpdatedDate = updatedAt;
                _context.NoteFolders.Update(get);
            }

            return get;
        }

        /// <summary>
        /// Remove a existent entity in the collection.
        /// </summary>
        /// <param Name="id"> id whose want to delete </param>
        /// <returns> entity deleted </returns>
        public async Task<NoteFolder> RemoveAsync(string id)
        {
            // Searching
            NoteFolder get = await _context.NoteFolders.FindAsync(id);

            // Remove the NoteFolder if it not null
            if (get != null)
                _context.NoteFolders.Remove(get);

            // Returns the removed entity, or null if the id was not found; the delete is applied
            // only when the context is saved.
            return get;
        }
    }
}
