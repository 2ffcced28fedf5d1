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
    /// NotePage Repository
    /// </summary>
    public class NotePageRepository : BaseRepository, INotePageRepository
    {
        /// <summary>
        /// NotePage context
        /// </summary>
        /// <param Name="context"> AppDbContext Instance </param>
        public NotePageRepository(AppDbContext context) : base(context)
        {

        }

        /// <summary>
        /// Lists all NotePages.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NotePage> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            // Deferred, untracked query; it runs when the caller enumerates it.
            IEnumerable<NotePage> gets = _context.NotePages.AsNoTracking();

            // A DbSet query is never null here, so this early return does not trigger in practice.
            if (gets == null) return null;
            IEnumerable<NotePage> result = null;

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
        /// Lists all NotePages.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NotePage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            // Same paging as the creation-date listing, keyed on LastUpdatedDate; ties have no
            // secondary order.
            IEnumerable<NotePage> gets = _context.NotePages.AsNoTracking();

            if (gets == null) return null;
            IEnumerable<NotePage> result = null;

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
        /// Lists all NotePages of a parent note.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NotePage> ListOrderedByPageFromParentId(string id, bool trash)
        {
            IEnumerable<NotePage> gets = null;

            // trash true returns only soft-deleted pages of the note, false only live ones.
            if (trash)
                gets = _context.NotePages.AsNoTracking().Where(p => p.NoteId == id && p.DeletedDate != null);
            else
                gets = _context.NotePages.AsNoTracking().Where(p => p.NoteId == id && p.DeletedDate == null);

            if (gets == null) return null;

            // Pages come back in SortOrder, the order persisted through UpdateAsync.
            return gets.OrderBy(p => p.SortOrder);
        }

        /// <summary>
        /// Lists all NotePages that have alert.
        /// </summary>
        /// <returns> Listado de entidades </returns>
        public IEnumerable<NotePage> ListOrderedByCreationDateWithReminders()
        {
            IEnumerable<NotePage> gets = null;

            // Only live pages that have an alert, newest first.
            gets = _context.NotePages.AsNoTracking().Where(p => p.AlertId != null && p.DeletedDate == null);

            if (gets == null) return null;

            return gets.OrderByDescending(p => p.CreationDate);
        }

        /// <summary>
        /// Lists all Ids.
        /// </summary>
        public IEnumerable<string> ListAllIds()
        {
            // Projects only the key column, so no full page rows are loaded.
            return _context.NotePages.Select(p => p.Id).AsNoTracking();
        }

        /// <summary>
        /// Lists NotePages by PageId and PaperId.
        /// </summary>
        public IEnumerable<NotePage> ListByPageAndPaperIds(int pageid, int paperid)
        {
            // Soft-deleted pages are included here, unlike the other filtered listings; several
            // pages may share the same pair.
            return _context.NotePages.AsNoTracking().Where(p => p.PageId == pageid && p.PaperId == paperid);
        }

        /// <summary>
        /// Get a entity by it id.
        /// </summary>
        /// <param Name="id"> id whose is to search </param>
        /// <returns> entity </returns>
        public async Task<NotePage> GetByIdAsync(string id)
        {
            // FindAsync checks entities already tracked by the context before querying the
            // database.
            return await _context.NotePages.FindAsync(id);
        }

        /// <summary>
        /// Get a entity by it alertid.
        /// </summary>
        /// <param Name="alertid"> alert id whose is to search </param>
        /// <returns> entity </returns>
        public NotePage GetByAlertIdAsync(string alertid)
        {
            // Synchronous despite the name; tracked, includes soft-deleted pages, and returns null
            // when no page has that alert.
            return _context.NotePages.FirstOrDefault(p => p.AlertId == alertid);
        }


        /// <summary>
        /// Save a new entity in the collection.
        /// </summary>
        /// <param Name="copy"> entity </param>
        /// <returns> entity </returns>
        public async Task<NotePage> AddAsync(NotePage copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            // A null input is reported as null rather than an exception.
            if (copy == null) return null;

            NotePage notepage = new NotePage((NotePageDTO)copy);

            // A caller-supplied Id is kept; only missing or empty Ids get a fresh GUID.
            if (String.IsNullOrEmpty(copy.Id))
                notepage.Id = System.Guid.NewGuid().ToString();

            // Timestamps come from the caller so synced pages can keep their original dates.
            notepage.CreationDate = createdAt;
            notepage.LastUpdatedDate = updateAt;

            await _context.NotePages.AddAsync(notepage);
            return notepage;
        }

        /// <summary>
        /// Update a existent entity in the collection.
        /// </summary>
        /// <param Name="copy"> entity </param>
        /// <returns> entity </returns>
        public async Task<NotePage> UpdateAsync(string id, NotePage copy, DateTimeOffset updatedAt)
        {
            // Returns null both for a null copy and for an unknown id.
            if (copy == null) return null;

            NotePage get = await _context.NotePages.FindAsync(id);

            // Update the notepage if it not null
            if (get != null)
            {
                // Every mutable field is copied from copy; Id and CreationDate are never
                // overwritten.
                get.SortOrder = copy.SortOrder;
                get.LandscapeMode = copy.LandscapeMode;
                get.Height = copy.Height;
                get.Width = copy.Width;
                get.PaperId = copy.PaperId;
                get.PageId = copy.PageId;
                // Setting DeletedDate moves the page to trash; null restores it.
                get.DeletedDate = copy.DeletedDate;
                get.NoteId = copy.NoteId;
                get.AlertId = copy.AlertId;
                get.BlobImageId = copy.BlobImageId;
                get.BlobLayerId = copy.BlobLayerId;
                get.BlobLayerUpdatedAt = copy.BlobLayerUpdatedAt;
                // LastUpdatedDate is taken from updatedAt, ignoring the value on copy.
                get.LastUpdatedDate = updatedAt;
                _context.NotePages.Update(get);
            }

            return get;
        }

        /// <summary>
        /// Remove a existent entity in the collection.
        /// </summary>
        /// <param Name="id"> id whose want to delete </param>
        /// <returns> entity deleted </returns>
        public async Task<NotePage> RemoveAsync(string id)
        {
            // Searching
            NotePage get = await _context.NotePages.FindAsync(id);

            // Remove the NotePage if it not null
            if (get != null)
                _context.NotePages.Remove(get);

            // Returns the removed page, or null if not found; the delete is applied only when the
            // context is saved.
            return get;
        }
    }
}
