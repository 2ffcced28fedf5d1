/*
 * Reads and changes SharingDocument rows, which form a tree through ParentId and count as in the
 * trash while DeletedDate is set. Queries split rows into trashed or live, top-level or children
 * of a parent, and by TableType, and return untracked results. Add, update and remove stage
 * tracked changes on the context from BaseRepository until the caller saves it. UpdateAsync is
 * also how a row moves between parents or into and out of the trash.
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
    /// SharingDocument Repository
    /// </summary>
    public class SharingDocumentRepository : BaseRepository, ISharingDocumentRepository
    {
        public SharingDocumentRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Zero-based paging by CreationDate, newest first by default, over all rows whatever their
        /// trash or parent state; index 0 with range 20 returns the first 20. The sort and paging
        /// run in memory since models is typed as IEnumerable.
        /// </summary>
        public IEnumerable<SharingDocument> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<SharingDocument> models = _context.SharingDocuments.AsNoTracking();
            if (models == null)
            {
                return null;
            }
            IEnumerable<SharingDocument> orderedModels = null;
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
        /// Same paging as ListOrderedByCreationDate, ordered by LastUpdatedDate.
        /// </summary>
        public IEnumerable<SharingDocument> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<SharingDocument> models = _context.SharingDocuments.AsNoTracking();
            if (models == null)
            {
                return null;
            }
            IEnumerable<SharingDocument> orderedModels = null;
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
        /// <summary>
        /// Returns top-level rows (null ParentId) of every TableType: trashed ones when trash is
        /// true, live ones otherwise. Entity Framework translates the Where, while the newest-first
        /// sort runs in memory on the filtered rows.
        /// </summary>
        public IEnumerable<SharingDocument> ListParentOrderedByCreationDateDesc(bool trash)
        {

            IEnumerable<SharingDocument> query = null;
            if (trash == true)
            {
                query = _context.SharingDocuments
                    .AsNoTracking()
                    .Where(p => p.DeletedDate != null && p.ParentId == null);
            }
            else
            {
                query = _context.SharingDocuments
                .AsNoTracking()
                .Where(p => p.DeletedDate == null && p.ParentId == null);
            }

            if (query == null)
            {
                return null;
            }
            return query.OrderByDescending(p => p.CreationDate);
        }

        /// <summary>
        /// Counts top-level rows in the trashed or live set, as ListParentOrderedByCreationDateDesc
        /// selects them, but only for the eight listed TableTypeDef values. Rows of any other type
        /// are not counted.
        /// </summary>
        public int AllCount(bool trash = false)
        {
            IEnumerable<string> query = null;
            var results = 0;
            if (trash == true)
            {
                query = _context.SharingDocuments.Where(p =>
                p.DeletedDate != null
                && p.ParentId == null
                && (p.TableType == TableTypeDef.Note
                || p.TableType == TableTypeDef.FlashCard
                || p.TableType == TableTypeDef.Card
                || p.TableType == TableTypeDef.FlashCardFolder
                || p.TableType == TableTypeDef.CardZip
                || p.TableType == TableTypeDef.NoteZip
                || p.TableType == TableTypeDef.FlashCardZip
                || p.TableType == TableTypeDef.FlashCardFolderZip
                )
                ).AsNoTracking().Select(p => p.Id);
            }
            else
            {
                query = _context.SharingDocuments.Where(p =>
                 p.DeletedDate == null
                 && p.ParentId == null
                 && (p.TableType == TableTypeDef.Note
                 || p.TableType == TableTypeDef.FlashCard
                 || p.TableType == TableTypeDef.Card
                || p.TableType == TableTypeDef.FlashCardFolder
                || p.TableType == TableTypeDef.CardZip
                || p.TableType == TableTypeDef.NoteZip
                || p.TableType == TableTypeDef.FlashCardZip
                || p.TableType == TableTypeDef.FlashCardFolderZip
                )
                 ).AsNoTracking().Select(p => p.Id);
            }
            // Only Id is selected, and Count on the IEnumerable enumerates those ids rather than
            // whole rows.
            if (query != null)
            {
                results = query.Count();
            }
            return results;
        }

        /// <summary>
        /// Returns direct children of parentId that have the given TableType, trashed or live by
        /// the trash flag, in whatever order the database yields them.
        /// </summary>
        public IEnumerable<SharingDocument> ListNotOrderedByParentId(string parentId, TableTypeDef type, bool trash = false)
        {
            IEnumerable<SharingDocument> models = null;
            if (trash == true)
            {
                models = _context.SharingDocuments
                .AsNoTracking()
                .Where(p => p.DeletedDate != null && p.TableType == type && p.ParentId == parentId);
            }
            else
            {
                models = _context.SharingDocuments
                .AsNoTracking()
                .Where(p => p.DeletedDate == null && p.TableType == type && p.ParentId == parentId);
            }
            if (models == null)
            {
                return null;
            }
            return models;
        }

        /// <summary>
        /// Same filter as ListNotOrderedByParentId, with the children sorted newest first by
        /// CreationDate in memory.
        /// </summary>
        public IEnumerable<SharingDocument> ListOrderedByParentId(string parentId, TableTypeDef type, bool trash = false)
        {
            IEnumerable<SharingDocument> models = null;
            if (trash == true)
            {
                models = _context.SharingDocuments
                .AsNoTracking()
                .Where(p => p.DeletedDate != null && p.TableType == type && p.ParentId == parentId);
            }
            else
            {
                models = _context.SharingDocuments
                .AsNoTracking()
                .Where(p => p.DeletedDate == null && p.TableType == type && p.ParentId == parentId);
            }
            if (models == null)
            {
                return null;
            }
            return models.OrderByDescending(p => p.CreationDate);
        }

        /// <summary>
        /// Lists every Id, including trashed rows and children.
        /// </summary>
        public IEnumerable<string> ListAllIds()
        {
            return _context.SharingDocuments.AsNoTracking().Select(p => p.Id);
        }

        public async Task<SharingDocument> GetByIdAsync(string id)
        {
            return await _context.SharingDocuments.FindAsync(id);
        }

        /// <summary>
        /// Returns null for a null copy. A GUID Id is generated only when copy has no Id, and both
        /// dates come from the arguments.
        /// </summary>
        public async Task<SharingDocument> AddAsync(SharingDocument copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = new SharingDocument((SharingDocumentDTO)copy);
            if (String.IsNullOrEmpty(copy.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;
            await _context.SharingDocuments.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Copies JsonItem, HashItem, TableType, DeletedDate, ParentId, BlobImageId and ContactId.
        /// Passing a copy whose DeletedDate is null therefore takes a row out of the trash, and a
        /// different ParentId moves it. Id and CreationDate are kept. Returns null when copy is
        /// null or the id is unknown.
        /// </summary>
        public async Task<SharingDocument> UpdateAsync(string id, SharingDocument copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = await _context.SharingDocuments.FindAsync(id);
            if (item != null)
            {
                item.JsonItem = copy.JsonItem;
                item.HashItem = copy.HashItem;
                item.TableType = copy.TableType;
                item.DeletedDate = copy.DeletedDate;
                item.ParentId = copy.ParentId;
                item.BlobImageId = copy.BlobImageId;
                item.ContactId = copy.ContactId;
                item.LastUpdatedDate = updatedAt;
                _context.SharingDocuments.Update(item);
            }
            return item;
        }

        /// <summary>
        /// Marks the row itself for deletion, which differs from trashing it through DeletedDate.
        /// Returns the entity, or null for an unknown id.
        /// </summary>
        public async Task<SharingDocument> RemoveAsync(string id)
        {
            var entity = await _context.SharingDocuments.FindAsync(id);
            if (entity != null)
            {
                _context.SharingDocuments.Remove(entity);
            }
            return entity;
        }
    }
}
