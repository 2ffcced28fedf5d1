/*
 * Keeps per-blob cloud sync operations, keyed by blob id, in the Entity Framework context passed
 * to the base class. The list methods filter by operation type or deleted flag and return sorted
 * batches, and BlobCount counts matching rows. The add, update, soft-delete and remove methods
 * only stage changes, which are written when the context is saved elsewhere. CreatedAt is fixed at
 * insert while OpenedAt moves forward on each update, and ListOrderedBeforeOpenedAt selects rows
 * by that moving date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using Microsoft.EntityFrameworkCore;
// for DateTime helpers
using sync_shared.Services.OpenAPI.v1;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence {

	public class FileSyncOperationRepository : BaseRepository, IFileSyncOperationRepository {

		public FileSyncOperationRepository (AppDbContext context) : base(context) {
			}

        public IEnumerable<FileSyncOperation> ListOrderedByCreationDate(int index, int range, CloudOperationType cloudop, bool ascendant = false) {
            // The CloudOpType filter runs in the database query, but the ordering and paging below
            // are Enumerable calls that run in memory. Index 1 with range 5 skips 5 rows and
            // yields rows 6 to 10.
            IEnumerable<FileSyncOperation> filteredElements = _context.FileSyncOperations.Where( p => p.CloudOpType == cloudop).AsNoTracking();
            if (filteredElements is null) return null;

            IEnumerable<FileSyncOperation> orderedElements = null;
            if (!ascendant) {
                   orderedElements = filteredElements.OrderByDescending(p => p.CreatedAt); }
            else {
                   orderedElements = filteredElements.OrderBy(p => p.CreatedAt); }

            // fetch at most 'range' election from start of region requested
            return orderedElements.Skip(index * range).Take(range);
            }


        /// <summary>
        /// Same paging as ListOrderedByCreationDate, ordered by Priority, highest first by default.
        /// </summary>
        public IEnumerable<FileSyncOperation> ListOrderedByPriority (int index, int range, CloudOperationType cloudop, bool ascendant = false) {
            IEnumerable<FileSyncOperation> filteredElements = _context.FileSyncOperations.Where( p => p.CloudOpType == cloudop).AsNoTracking();
            if (filteredElements is null) return null;

            IEnumerable<FileSyncOperation> orderedElements = null;
            if (!ascendant) {
                   orderedElements = filteredElements.OrderByDescending(p => p.Priority); }
            else {
                   orderedElements = filteredElements.OrderBy(p => p.Priority); }

            // fetch at most 'range' election from start of region requested
            return orderedElements.Skip(index * range).Take(range);
            }


		/// <summary>
		/// Yields up to range rows whose Deleted flag equals deleted and whose OpenedAt is strictly
		/// earlier than openedAt, latest first by default; there is no page index, so only the
		/// first batch is returned.
		/// </summary>
		public IEnumerable<FileSyncOperation> ListOrderedBeforeOpenedAt(DateTimeOffset openedAt, int range, 
            bool deleted = false, bool ascendant = false) {

            IEnumerable<FileSyncOperation> filteredElements = _context.FileSyncOperations.Where( p => p.Deleted == deleted).AsNoTracking();
            if (filteredElements is null) return null;

            IEnumerable<FileSyncOperation> olderElements = null;
            olderElements = filteredElements.Where( p => p.OpenedAt < openedAt);

            IEnumerable<FileSyncOperation> orderedElements = null;
            if (!ascendant) {
                   orderedElements = olderElements.OrderByDescending(p => p.OpenedAt); }
            else {
                   orderedElements = olderElements.OrderBy(p => p.OpenedAt); }

            return orderedElements.Take(range);
			}


        public int BlobCount (CloudOperationType cloudop, bool deleted = false) {
            // Where, AsNoTracking and Count all stay on the query, so the database returns a
            // single number instead of rows.
            return _context.FileSyncOperations.Where( p => p.CloudOpType == cloudop && p.Deleted == deleted).AsNoTracking().Count();
            }


        public async Task<FileSyncOperation> GetByIdAsync (string blobid) {
            return await _context.FileSyncOperations.FindAsync(blobid);
            }


        
        /// <summary>
        /// Returns null, staging nothing, when copy is null or blobid is empty. Otherwise the new
        /// row is keyed by blobid, with OpenedAt equal to createdAt, Deleted false and no error,
        /// whatever the copy held for those fields.
        /// </summary>
        public async Task<FileSyncOperation> AddAsync(string blobid, FileSyncOperation copy, DateTimeOffset createdAt) {
 
            if (copy is null) return null;

            var item = new FileSyncOperation (copy);
                    if (String.IsNullOrEmpty (blobid)) { return null; }
                        item.BlobId = blobid;

           item.CreatedAt = createdAt;
           item.OpenedAt = createdAt; 
           item.BlobType = copy.BlobType; 
           item.CloudOpType = copy.CloudOpType; 
           item.Deleted = false;
           item.Priority = copy.Priority;
           item.CloudErrType = CloudErrorType.CLOUD_NO_ERROR;
    
           await _context.FileSyncOperations.AddAsync (item);
           return item;
            }


        /// <summary>
        /// Only OpenedAt, CloudOpType, Priority and CloudErrType change; CreatedAt, BlobType and
        /// Deleted keep their stored values. A null copy or an unknown blobid yields null.
        /// </summary>
        public async Task<FileSyncOperation> UpdateAsync(string blobid, FileSyncOperation copy, DateTimeOffset updatedAt) {
             if (copy is null) return null;

           var item = await _context.FileSyncOperations.FindAsync (blobid);
                if (item is object) {
                   item.OpenedAt = updatedAt; // do not operate upon first date
                   item.CloudOpType = copy.CloudOpType; 
                   item.Priority = copy.Priority;
                   item.CloudErrType = copy.CloudErrType;

                   _context.FileSyncOperations.Update (item);
                    }
            return item;
           
            }


        /// <summary>
        /// Soft delete: sets the flag that the deleted filters of ListOrderedBeforeOpenedAt and
        /// BlobCount test, while RemoveAsync drops the row itself.
        /// </summary>
        public async Task<FileSyncOperation> SetDeletedAsync(string blobid, bool value) {
            var item = await _context.FileSyncOperations.FindAsync (blobid);
                if (item is object) {
                   item.Deleted = value;
                                      
                   _context.FileSyncOperations.Update (item);
                    }
            return item;
            }


        public async Task<FileSyncOperation> RemoveAsync(string blobid) {
          // Returns null, staging nothing, when no operation has this blobid.
          var item = await _context.FileSyncOperations.FindAsync(blobid);
                if (item is object) {
                   _context.FileSyncOperations.Remove (item);
                  }
             return item;
             }


		}
	}
