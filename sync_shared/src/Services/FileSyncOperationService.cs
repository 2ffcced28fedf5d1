/*
 * Manages file sync operation records keyed by blob id, forwarding each call to a repository built
 * in the constructor. Reads return whatever the repository yields. Each write calls the repository
 * first and then commits through the unit of work, so changes are saved one call at a time. The
 * service holds no state of its own between calls apart from the context, unit of work and
 * repository.
 */
using System;
using sync_shared.Domain.Services;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences;
using sync_shared.Persistences.Contexts;
using sync_shared.Domain.Models.Base;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using System.Collections.Generic;


namespace sync_shared.Services
{
    public class FileSyncOperationService : IFileSyncOperationService
    {

        private readonly AppDbContext _dbContext;
        private readonly IUnitOfWork _unitwork;
        private static readonly object _monitor = new object();

        private readonly IFileSyncOperationRepository fileSyncOperationRepository;

        /// <summary>
        /// Both the context and the unit of work come from the same store. The repository is built
        /// on that context, not injected.
        /// </summary>
        public FileSyncOperationService(AppDbStore _dbStore)
        {
            _dbContext = _dbStore.GetContext();
            _unitwork = _dbStore.GetUnitOfWork();

            fileSyncOperationRepository = new FileSyncOperationRepository(_dbContext);
        }


        /// <summary>
        /// Lists operations of one cloud operation type, passing index and range to the repository.
        /// Order is descending unless ascendant is true.
        /// </summary>
        public IEnumerable<FileSyncOperation> ListOrderedByCreationDate(int index, int range, CloudOperationType cloudop, bool ascendant = false)
        {
            return this.fileSyncOperationRepository.ListOrderedByCreationDate(index, range, cloudop, ascendant);
        }
        public IEnumerable<FileSyncOperation> ListOrderedByPriority(int index, int range, CloudOperationType cloudop, bool ascendant = false)
        {

            return this.fileSyncOperationRepository.ListOrderedByPriority(index, range, cloudop, ascendant);
        }

        /// <summary>
        /// Lists operations relative to openedAt, filtered by the deleted flag. Here range is given
        /// without an index.
        /// </summary>
        public IEnumerable<FileSyncOperation> ListOrderedBeforeOpenedAt(DateTimeOffset openedAt, int range, bool deleted = false, bool ascendant = false)
        {

            return this.fileSyncOperationRepository.ListOrderedBeforeOpenedAt(openedAt, range, deleted, ascendant);
        }

        public int BlobCount(CloudOperationType cloudop, bool deleted = false)
        {
            return this.fileSyncOperationRepository.BlobCount(cloudop, deleted);
        }

        public async Task<FileSyncOperation> GetByIdAsync(string blobid)
        {

            var resultx = await this.fileSyncOperationRepository.GetByIdAsync(blobid);

            return resultx;
        }

        /// <summary>
        /// Reads the record, then writes it back unchanged with the current UTC time. The save runs
        /// only when a record exists. A missing id returns null and writes nothing.
        /// </summary>
        public async Task<FileSyncOperation> GetAndUpdateByIdAsync(string blobid)
        {

            var item = await this.fileSyncOperationRepository.GetByIdAsync(blobid);
            if (item != null)
            {
                await this.fileSyncOperationRepository.UpdateAsync(item.BlobId, item, DateTimeOffset.UtcNow);
                await this._unitwork.CompleteAsync();
            }
            return item;

        }
        /// <summary>
        /// Always builds a fresh record with Deleted false. The blob id is given both inside the
        /// object and as the key argument.
        /// </summary>
        public async Task<FileSyncOperation> AddAsync(string blobid, CloudOperationType cloudOp, BlobImageType blobType, int priority)
        {

            var o = new FileSyncOperation
            {
                BlobId = blobid,
                CloudOpType = cloudOp,
                Deleted = false,
                Priority = priority,
                BlobType = blobType
            };

            var item = await this.fileSyncOperationRepository.AddAsync(blobid, o, DateTimeOffset.UtcNow);
            await this._unitwork.CompleteAsync();
            return item;

        }

        /// <summary>
        /// Upserts an operation. The record built here sets only operation type, priority and
        /// error. The blob id goes to the repository as a separate key.
        /// </summary>
        public async Task<FileSyncOperation> UpdateOperationAsync(string blobid, CloudOperationType cloudOp, int priority, CloudErrorType error)
        {
            var fileSync = new FileSyncOperation
            {
                CloudOpType = cloudOp,
                Priority = priority,
                CloudErrType = error
            };

            FileSyncOperation item;
            var fileSyncOp = await this.fileSyncOperationRepository.GetByIdAsync(blobid);
            // No record for this id means the data goes to AddAsync. Otherwise it goes to
            // UpdateAsync under the same key and timestamp.
            if (fileSyncOp == null)
            {
                item = await this.fileSyncOperationRepository.AddAsync(blobid, fileSync, DateTimeOffset.UtcNow);
            }
            else
            {
                item = await this.fileSyncOperationRepository.UpdateAsync(blobid, fileSync, DateTimeOffset.UtcNow);
            }

            // One commit covers either branch.
            await this._unitwork.CompleteAsync();
            return item;
        }

        /// <summary>
        /// Toggles the deleted flag through the repository, then commits. The result is whatever
        /// the repository returns.
        /// </summary>
        public async Task<FileSyncOperation> SetDeletedAsync(string blobid, bool value)
        {
            var item = await this.fileSyncOperationRepository.SetDeletedAsync(blobid, value);
            await this._unitwork.CompleteAsync();
            return item;
        }

        /// <summary>
        /// Removes the record by id and commits. The repository's return value is passed back as
        /// is.
        /// </summary>
        public async Task<FileSyncOperation> RemoveAsync(string blobid)
        {
            var item = await this.fileSyncOperationRepository.RemoveAsync(blobid);
            await this._unitwork.CompleteAsync();
            return item;
        }

    }
}
