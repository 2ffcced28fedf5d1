/*
 * Synchronises image files between local document storage and cloud blob storage, using
 * FileSyncOperation records that hold each blob's pending operation, last error and priority.
 * Public methods collect blob ids from pages, shared items, notifications, memos, calendar pages
 * or the upload queue. Each id goes through _AddBobFileNotExistAsync, which decides whether it
 * needs work, and the resulting list goes to a download or upload helper. The helper asks a token
 * service for a url token, moves the file through the FileAggregation instance and writes the
 * outcome back to the record. Separate methods count pending uploads for a progress bar, purge
 * files not opened for a given number of days and refresh a user corpus. Most public methods
 * return false when offline or on any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;

using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Models.Attributes;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using sync_shared.Services;
using sync_shared.Domain.Services;
using sync_shared.Domain.Services.Communication;
using sync_shared.Domain.Services.Blobs;
using sync_shared.Services.OpenAPI.v2;
using http_shared.Domain.Services;
using sync_shared.Domain.Models;

namespace main_shared.Aggregations
{
    /// <summary>
    /// The class keeps no per-call state in fields. Every field is assigned once in the
    /// constructor, and the progress value it reports lives on ISharedSynchronisationService, so
    /// concurrent calls share only that progress value and the sync records.
    /// </summary>
    public class BlobFileSynchroAggregation : IBlobFileSynchroAggregation
    {
        #region Members

        /// <summary>
        /// Created directly rather than resolved from the container. It does all local file work:
        /// download into documents, upload from documents, existence checks, deletion, zip
        /// extraction and corpus handling.
        /// </summary>
        readonly IFileAggregation _fileAggregation;
        /// <summary>
        /// Most services are resolved from this container inside each method rather than at
        /// construction, so they only need to be registered by the time the method runs.
        /// </summary>
        readonly IContainer _containerService;
        /// <summary>
        /// The store of sync records, keyed by blob id. Every read and every status change of a
        /// record in this class goes through it.
        /// </summary>
        readonly IFileSyncOperationService _fileSyncOperationService;
        /// <summary>
        /// Used only for the connectivity check that most public methods run first, returning false
        /// or null when offline.
        /// </summary>
        readonly IHttpClientAccount _httpClientAccount;
        #endregion Members

        #region Constructor

        /// <summary>
        /// Only two services are resolved eagerly here, so both must already be registered in the
        /// container when the class is built. DryIoc's Resolve throws by default for an
        /// unregistered service, and that exception is not caught in this constructor.
        /// </summary>
        public BlobFileSynchroAggregation(IContainer containerService)
        {
            _containerService = containerService;
            _fileAggregation = new FileAggregation();
            _fileSyncOperationService = _containerService.Resolve<IFileSyncOperationService>();
            _httpClientAccount = _containerService.Resolve<IHttpClientAccount>();
        }

        #endregion Constructor

        #region internal functions
        /// <summary>
        /// Decides whether a blob should be queued for the requested operation, and returns the
        /// record to queue or null to skip. A new id gets a fresh record with priority 100. An
        /// existing record is returned only when its pending operation equals the requested one and
        /// its last error is not the no-retry error for that direction. A record with TO_SYNC_NONE
        /// or with the opposite operation yields null, so already-synced files are not queued
        /// again. The blobtype argument only acts as a filter and as the type of a new record. An
        /// existing record keeps its own BlobType.
        /// </summary>
        async Task<FileSyncOperation> _AddBobFileNotExistAsync(string blobid, BlobImageType blobtype, CloudOperationType cloudop)
        {
            // Only JPG and PNG blobs take part in sync. Any other type returns null, and every
            // caller treats null as "skip this id".
            if (blobtype != BlobImageType.IMAGEPNG && blobtype != BlobImageType.IMAGEJPG) return null;

            FileSyncOperation filesync = await _fileSyncOperationService.GetByIdAsync(blobid);
            if (filesync == null) // if blob id does not exist in database
            {
                // New records start at priority 100. The helpers below rewrite it to 50 after a
                // failed transfer and to 0 after a successful one.
                return await _fileSyncOperationService.AddAsync(blobid, cloudop, blobtype, 100);
            }
            else // if blob id already exist in the database
            {
                if (filesync.CloudOpType == CloudOperationType.TO_SYNC_DOWNLOAD && filesync.CloudErrType != CloudErrorType.ER_BLOB_NOTEXIST 
                    && cloudop == CloudOperationType.TO_SYNC_DOWNLOAD)  // if download previous error is filenotexist it will not retry
                {
                    return filesync;
                }
                if (filesync.CloudOpType == CloudOperationType.TO_SYNC_UPLOAD && filesync.CloudErrType != CloudErrorType.ER_FILE_NOTEXIST 
                    && cloudop == CloudOperationType.TO_SYNC_UPLOAD) // if upload previous error is local file not exist it will not retry
                {
                    return filesync;
                }
            }
            // Reached when a record exists but its state does not match, for example a file
            // already synced, or an upload record asked for as a download.
            return null;
        }
        /// <summary>
        /// Downloads the listed blobs of one type on a thread-pool task, five at a time, and
        /// returns true if at least one file was downloaded. For each chunk it asks the image or
        /// layer token service for read tokens for all ids of that chunk in one call. It then
        /// downloads each token through _fileAggregation and updates the record. If the token is
        /// already cancelled when Task.Run is called, the returned task is cancelled and awaiting
        /// it throws. The public callers catch that exception and return false.
        /// </summary>
        async Task<bool> _DownloadBlobFileFromAzureCloudAsync(IEnumerable<FileSyncOperation> listFileSync, BlobImageType blobtype, CancellationToken token)
        {
            return await Task.Run(async () =>
            {
                // An empty or null list counts as "nothing downloaded", so the caller gets false
                // and the shared progress value is left untouched.
                if (listFileSync == null) return false;
                if (listFileSync.Count() == 0) return false;

                IBlobImageTokenService blobImageTokenService = _containerService.Resolve<IBlobImageTokenService>();
                IBlobLayerTokenService blobLayerTokenService = _containerService.Resolve<IBlobLayerTokenService>();

                int index = 0;
                bool bSyncDone = false;

                // The progress value lives on a shared service, so it is reset to 0 here at the
                // start of every download run, whatever another run had reported.
                ISharedSynchronisationService sharedSynchronisationService = _containerService.Resolve<ISharedSynchronisationService>();
                int fileIndex = 0;
                sharedSynchronisationService.SynchronisationProgress = 0;
                // do batch by batch
                bool bContinue = true;
                IEnumerable<FileSyncOperation> subList;
                do
                {
                    // index counts chunks. With 12 records, index 0 takes items 0 to 4, index 1
                    // takes 5 to 9, and index 2 takes 10 and 11. Index 3 returns an empty chunk
                    // and the while condition then ends the loop.
                    subList = listFileSync.Skip(index * 5).Take(5); // download files by 5 files
                    if (subList?.Count() > 0)
                    {
                        List<string> listId = subList.Select(p => p.BlobId).ToList();
                        IEnumerable<BlobTokenDTO> listBlobTokenDTO = null;
                        // Only JPG and PNG reach this method through _AddBobFileNotExistAsync. For
                        // any other type both branches are skipped, listBlobTokenDTO stays null
                        // and the chunk is passed over without updating any record.
                        if (blobtype == BlobImageType.IMAGEJPG)
                            listBlobTokenDTO = await blobImageTokenService.ListBlobImageContainerTokenAsync(listId);
                        if (blobtype == BlobImageType.IMAGEPNG)
                            listBlobTokenDTO = await blobLayerTokenService.ListBlobLayerContainerTokenAsync(listId);

                        if (listBlobTokenDTO != null)
                        {
                            // Iterates over the tokens returned, not over the records. An id for
                            // which the service returns no token is therefore neither updated nor
                            // counted in progress.
                            foreach (var blobToken in listBlobTokenDTO)
                            {
                                CloudErrorType download = await _fileAggregation.DownloadBlobFileToDocument(blobToken, blobtype, token);
                                if (blobtype == BlobImageType.IMAGEPNG) // if layer blob type, we added an 'L' at the start of id for creation
                                    blobToken.Id = "L" + blobToken.Id;
                                // Success marks the record as synced with priority 0. Failure
                                // keeps it as a pending download at priority 50 with the error
                                // stored. The next call to _AddBobFileNotExistAsync returns it
                                // again, unless that error is ER_BLOB_NOTEXIST.
                                if (download == CloudErrorType.ER_NONE)
                                {
                                    await _fileSyncOperationService.UpdateOperationAsync(blobToken.Id, CloudOperationType.TO_SYNC_NONE, 0);
                                    bSyncDone = true;
                                }
                                else
                                    await _fileSyncOperationService.UpdateOperationAsync(blobToken.Id, CloudOperationType.TO_SYNC_DOWNLOAD, 50, download);

                                // Checked only after the current file's record has been updated,
                                // so an interrupted run never leaves the file just processed
                                // without its outcome stored.
                                if (token.IsCancellationRequested)
                                {
                                    bContinue = false;
                                    break;
                                }
                                // Integer percentage of all records, not of the current chunk.
                                // With 12 records, after the third file 100*3/12 = 25. After the
                                // fifth, 500/12 = 41. It reaches 100 only if a token came back for
                                // every record.
                                int filesyncprocess = 100 * (++fileIndex) / listFileSync.Count();
                                sharedSynchronisationService.SynchronisationProgress = (filesyncprocess);
                            }
                        }
                    }
                    // The chunk index advances before the cancellation check, so the outer loop
                    // stops even when the inner loop broke partway through a chunk.
                    index++;
                    if (!bContinue) break;
                }
                while (subList?.Count() > 0);

                return bSyncDone;

            }, token);
        }

        /// <summary>
        /// Fetches a read token for the corpus and downloads the user's corpus with it on a
        /// thread-pool task. Returns true only when the token request succeeds and the download
        /// returns ER_NONE. A null user id returns false without any request.
        /// </summary>
        async Task<bool> _DownloadBlobUserCorpusFromAzureCloud(string userid, CancellationToken token)
        {
            return await Task.Run(async () =>
            {
                if (userid == null)
                    return false;

                bool bSyncDone = false;

                var urlToken = await _containerService.Resolve<IBlobCorpusTokenService>()
                    .GetBlobCorpusReadTokenAsync();

                if (urlToken.Success)
                {
                    CloudErrorType download = await _fileAggregation.DownloadBlobCorpusToCorpus(userid, urlToken.Item.UrlToken, token);
                    if (download == CloudErrorType.ER_NONE)
                    {
                        bSyncDone = true;
                    }                    
                }
                return bSyncDone;

            }, token);
        }

        /// <summary>
        /// Downloads thumbnails one blob at a time: a separate read token per id, with no chunking
        /// and no progress update. It returns true if any thumbnail downloaded. When a token
        /// request fails, the record is left unchanged and the loop moves on. The record is updated
        /// under the id returned in the token, not under the id that was asked for.
        /// </summary>
        async Task<bool> _DownloadBlobThumbnailFromAzureCloud(IEnumerable<FileSyncOperation> listFileSync, BlobImageType blobtype, CancellationToken token)
        {
            return await Task.Run(async () =>
            {
                if (listFileSync == null) return false;
                if (listFileSync.Count() == 0) return false;

                IBlobThumbnailTokenService blobThumbnailTokenService = _containerService.Resolve<IBlobThumbnailTokenService>();

                bool bSyncDone = false;
                bool bContinue = true;
                List<string> listId = listFileSync.Select(p => p.BlobId).ToList();
                foreach (var blobid in listId)
                {
                    ThumbnailTokenResponse readToken = await blobThumbnailTokenService.GetBlobThumbnailReadTokenAsync(blobid);
                    if (readToken.Success)
                    {
                        BlobTokenDTO token_ = new BlobTokenDTO { Id = readToken.Item.Id, UrlToken = readToken.Item.UrlToken };

                        CloudErrorType download = await _fileAggregation.DownloadBlobFileToDocument(token_, blobtype, token);
                        if (download == CloudErrorType.ER_NONE)
                        {
                            await _fileSyncOperationService.UpdateOperationAsync(token_.Id, CloudOperationType.TO_SYNC_NONE, 0);
                            bSyncDone = true;
                        }
                        else
                            await _fileSyncOperationService.UpdateOperationAsync(token_.Id, CloudOperationType.TO_SYNC_DOWNLOAD, 50, download);

                        // Cancellation is tested only after a file whose token request succeeded.
                        // A run of failed token requests keeps looping regardless of the token.
                        if (token.IsCancellationRequested)
                        {
                            bContinue = false;
                            break;
                        }
                    }
                    if (!bContinue) break;
                }
                return bSyncDone;

            }, token);
        }

        /// <summary>
        /// Uploads each listed record with a write token that matches its own BlobType, and returns
        /// true if at least one upload succeeded. A JPG uses the image token service and a PNG the
        /// layer token service. Any other type is skipped with no record change. Records are
        /// handled one by one, with no chunking and no progress update.
        /// </summary>
        async Task<bool> _UploadBlobFileToAzureCloudAsync(IEnumerable<FileSyncOperation> listFileSync, CancellationToken token)
        {
            return await Task.Run(async () =>
            {
                if (listFileSync == null) return false;
                if (listFileSync.Count() == 0) return false;

                IBlobImageTokenService blobImageTokenService = _containerService.Resolve<IBlobImageTokenService>();
                IBlobLayerTokenService blobLayerTokenService = _containerService.Resolve<IBlobLayerTokenService>();

                bool bSyncDone = false;
                foreach (FileSyncOperation filesync in listFileSync) // do batch by batch
                {
                    // True when the previous attempt ended with ER_BLOB_EXIST. It is passed to the
                    // write-token request, and its effect is decided by the token service.
                    bool retryUpload = filesync.CloudErrType == CloudErrorType.ER_BLOB_EXIST;

                    if (filesync.BlobType == BlobImageType.IMAGEJPG)
                    {
                        // A failed token request is stored as ER_BLOB_EXIST at priority 50. The
                        // next attempt then sets retryUpload to true.
                        var tokenResponse = await blobImageTokenService.SetBlobImageWriteContainerTokenAsync(filesync.BlobId, retryUpload);

                        if (tokenResponse.Success)
                        {
                            BlobTokenDTO blobToken = tokenResponse.Item;

                            CloudErrorType upload = await _fileAggregation.UploadBlobFileFromDocument(blobToken, BlobImageType.IMAGEJPG, token);
                            if (upload == CloudErrorType.ER_NONE)
                            {
                                await _fileSyncOperationService.UpdateOperationAsync(blobToken.Id, CloudOperationType.TO_SYNC_NONE, 0);
                                bSyncDone = true;
                            }
                            else
                                await _fileSyncOperationService.UpdateOperationAsync(blobToken.Id, CloudOperationType.TO_SYNC_UPLOAD, 50, upload);
                        }
                        else
                            await _fileSyncOperationService.UpdateOperationAsync(filesync.BlobId, CloudOperationType.TO_SYNC_UPLOAD, 50, CloudErrorType.ER_BLOB_EXIST);
                    }
                    if (filesync.BlobType == BlobImageType.IMAGEPNG)
                    {
                        var tokenResponse = await blobLayerTokenService.SetBlobLayerWriteContainerTokenAsync(filesync.BlobId, retryUpload);

                        if (tokenResponse.Success)
                        {
                            BlobTokenDTO blobToken = tokenResponse.Item;

                            CloudErrorType upload = await _fileAggregation.UploadBlobFileFromDocument(blobToken, BlobImageType.IMAGEPNG, token);
                            if (upload == CloudErrorType.ER_NONE)
                            {
                                await _fileSyncOperationService.UpdateOperationAsync(blobToken.Id, CloudOperationType.TO_SYNC_NONE, 0);
                                bSyncDone = true;
                            }
                            else
                                await _fileSyncOperationService.UpdateOperationAsync(blobToken.Id, CloudOperationType.TO_SYNC_UPLOAD, 50, upload);
                        }
                        else
                            await _fileSyncOperationService.UpdateOperationAsync(filesync.BlobId, CloudOperationType.TO_SYNC_UPLOAD, 50, CloudErrorType.ER_BLOB_EXIST);
                    }
                    // Checked after each record's outcome has been stored. Remaining records keep
                    // their current state for a later call.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                }
                return bSyncDone;

            }, token);
        }

        /// <summary>
        /// Uploads JPG records and reports whether all of them completed, unlike
        /// _UploadBlobFileToAzureCloudAsync, which reports whether any did. A null or empty list
        /// counts as complete and returns true. The loop stops at the first failed upload, and
        /// cancellation also yields false. A failed token request is stored as ER_BLOB_EXIST but
        /// does not clear bSyncComplete, so the loop carries on. Records that are not JPG are
        /// skipped and do not affect the result.
        /// </summary>
        async Task<bool> _UploadBlobImagesCompleteToAzureCloudAsync(IEnumerable<FileSyncOperation> listFileSync, CancellationToken token)
        {
            return await Task.Run(async () =>
            {
                if (listFileSync == null)
                    return true;
                if (listFileSync.Count() == 0)
                    return true;

                IBlobImageTokenService blobImageTokenService = _containerService.Resolve<IBlobImageTokenService>();
                bool bSyncComplete = true;
                foreach (FileSyncOperation filesync in listFileSync) // do image sync
                {
                    bool retryUpload = filesync.CloudErrType == CloudErrorType.ER_BLOB_EXIST;
                    if (filesync.BlobType == BlobImageType.IMAGEJPG)
                    {
                        var tokenResponse = await blobImageTokenService.SetBlobImageWriteContainerTokenAsync(filesync.BlobId, retryUpload);

                        if (tokenResponse.Success)
                        {
                            BlobTokenDTO blobToken = tokenResponse.Item;

                            CloudErrorType upload = await _fileAggregation.UploadBlobFileFromDocument(blobToken, BlobImageType.IMAGEJPG, token);
                            if (upload == CloudErrorType.ER_NONE)
                            {
                                await _fileSyncOperationService.UpdateOperationAsync(blobToken.Id, CloudOperationType.TO_SYNC_NONE, 0);
                            }
                            else
                            {
                                await _fileSyncOperationService.UpdateOperationAsync(blobToken.Id, CloudOperationType.TO_SYNC_UPLOAD, 50, upload);
                                bSyncComplete = false; // one sync not complete, then sync not complete
                            }
                        }
                        else
                            await _fileSyncOperationService.UpdateOperationAsync(filesync.BlobId, CloudOperationType.TO_SYNC_UPLOAD, 50, CloudErrorType.ER_BLOB_EXIST);
                    }
                    // Records after the first failure are not attempted in this call. Their state
                    // stays as it was, ready for the next attempt.
                    if (!bSyncComplete) break; // one  image not yet sync, no need to verify the other
                    if (token.IsCancellationRequested)
                    {
                        bSyncComplete = false; // image not complete, then sync not complete
                        break;
                    }
                }
                return bSyncComplete;
            }, token);
        }

        #endregion internal functions

        #region Progress bar

        /// <summary>
        /// Return the number of blob and table pending upload.
        /// </summary>
        public int GetNbOfBlobAndTableToUploadAsync()
        {
            // Adds the number of blob records pending upload to the number of tables with pending
            // changes. For example, 3 pending blobs plus pending note and card tables gives 5. It
            // runs synchronously despite returning a plain int count.
            int result = 0;
            result += _fileSyncOperationService.BlobCount(CloudOperationType.TO_SYNC_UPLOAD);
            result += GetTableWithPendingOperations();
            return result;
        }

        /// <summary>
        /// Return the number of blob pending upload.
        /// </summary>
        public int GetNbOfBlobToUploadAsync()
        {
            int result = 0;
            // Counts only blob records marked TO_SYNC_UPLOAD. Failed uploads stay in that state,
            // so they remain in this count until they succeed.
            result += _fileSyncOperationService.BlobCount(CloudOperationType.TO_SYNC_UPLOAD);
            return result;
        }

        /// <summary>
        /// Return the number of table with pending changes.
        /// </summary>
        private int GetTableWithPendingOperations()
        {
            // Counts tables, not rows: each of the 16 services below adds at most 1, so the result
            // is between 0 and 16. A table with many pending rows still adds only one. A new
            // synced table must be both resolved and checked here to show up in the progress
            // count.
            int result = 0;
            var noteService = _containerService.Resolve<INoteService>();
            var notePageService = _containerService.Resolve<INotePageService>();
            var cardService = _containerService.Resolve<ICardService>();
            var cardPageService = _containerService.Resolve<ICardPageService>();
            var flashCardService = _containerService.Resolve<IFlashCardService>();
            var flashCardPageService = _containerService.Resolve<IFlashCardPageService>();
            var calendarPage = _containerService.Resolve<ICalendarPageService>();
            var appointmentService = _containerService.Resolve<IAppointmentService>();
            var noteEventService = _containerService.Resolve<INoteEventService>();
            var alertService = _containerService.Resolve<IAlertService>();
            var noteFolderService = _containerService.Resolve<INoteFolderService>();
            var cardFolderService = _containerService.Resolve<ICardFolderService>();
            var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
            var agendaService = _containerService.Resolve<IAgendaService>();
            var memoPageService = _containerService.Resolve<IMemoPageService>();
            var notificationService = _containerService.Resolve<INotificationService>();

            if (noteService.HasPendingOperations()) result++;
            if (notePageService.HasPendingOperations()) result++;
            if (cardService.HasPendingOperations()) result++;
            if (cardPageService.HasPendingOperations()) result++;
            if (flashCardPageService.HasPendingOperations()) result++;
            if (calendarPage.HasPendingOperations()) result++;
            if (appointmentService.HasPendingOperations()) result++;
            if (noteEventService.HasPendingOperations()) result++;
            if (alertService.HasPendingOperations()) result++;
            if (noteFolderService.HasPendingOperations()) result++;
            if (cardFolderService.HasPendingOperations()) result++;
            if (flashCardFolderService.HasPendingOperations()) result++;
            if (agendaService.HasPendingOperations()) result++;
            if (memoPageService.HasPendingOperations()) result++;
            if (notificationService.HasPendingOperations()) result++;
            if (flashCardService.HasPendingOperations()) result++;

            return result;
        }

        #endregion Progress bar

        #region Functions for Upload

        /// <summary>
        /// Upload a batch of Blob file to synchronise from document to cloud.
        /// </summary>
        public async Task<bool> UploadBlobFileNotSynchronisedAsync(int batchsize, bool highpriority, CancellationToken token)
        {
            try
            {
                // Returns false when offline, before any record is read.
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                // Extract a batch from the table to know which files must be uploaded to the cloud
                var listFileWithErrSync = _fileSyncOperationService.ListOrderedByPriority(0, batchsize, CloudOperationType.TO_SYNC_UPLOAD, highpriority);
                List<FileSyncOperation> listFileToUploadSync = new List<FileSyncOperation>();
                if (listFileWithErrSync?.Count() > 0)
                {
                    foreach (FileSyncOperation filesync in listFileWithErrSync)
                    {
                        // Each record already exists, so the IMAGEJPG argument only matters as a
                        // filter. The returned record keeps its own BlobType, and PNG records are
                        // still uploaded through the layer token service. Records whose last error
                        // is ER_FILE_NOTEXIST are left out here.
                        var operation = await _AddBobFileNotExistAsync(filesync.BlobId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_UPLOAD); // add file to sync list (if error on it)
                        if (operation != null)
                            listFileToUploadSync.Add(operation);
                    }
                    // True if at least one record uploaded. Each record's outcome has already been
                    // written back by the helper.
                    return await _UploadBlobFileToAzureCloudAsync(listFileToUploadSync, token);
                }
                // An empty batch returns false, the same value as offline or an exception.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Upload a batch of Blob file to synchronise from document to cloud.
        /// </summary>
        public async Task<bool> UploadBlobImagesCompleteAsync(IEnumerable<string> listBlobid, CancellationToken token)
        {
            // Uploads a given set of JPG blob ids and returns true only when every queued upload
            // completed.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                // Extract a batch from the table to know which files must be uploaded to the cloud
                List<FileSyncOperation> listFileToUploadSync = new List<FileSyncOperation>();
                // A null or empty id list returns false. But if every id is filtered out, for
                // example because all are already synced, the helper receives an empty list and
                // returns true.
                if (listBlobid?.Count() > 0)
                {
                    foreach (string blobid in listBlobid)
                    {
                        // An id with no record gets a new TO_SYNC_UPLOAD record at priority 100
                        // here and is uploaded in the same call.
                        var operation = await _AddBobFileNotExistAsync(blobid, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_UPLOAD); // add file to sync list (if error on it)
                        if (operation != null)
                            listFileToUploadSync.Add(operation);
                    }
                    return await _UploadBlobImagesCompleteToAzureCloudAsync(listFileToUploadSync, token);
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Functions for Download

        #region Remove file needed to be deleted

        /// <summary>
        /// Remove a batch of images not used anymore (after daysbeforedeleted days).
        /// </summary>
        public async Task<bool> RemoveBlobFileToBeDeletedAsync(int batchsize, int daysbeforedeleted, CancellationToken token)
        {
            // Works in two passes on a thread-pool task. The try block is inside the lambda, so a
            // token that is already cancelled when Task.Run is called makes the awaited task throw
            // to this method's caller instead of returning false.
            return await Task.Run(async () =>
            {
                bool bUpdated = false;
                try
                {
                    // Set "Deleted" property for image older than daysbeforedeleted
                    var listFiles = _fileSyncOperationService.ListOrderedBeforeOpenedAt(DateTimeOffset.Now.AddDays(-daysbeforedeleted), batchsize, false);
                    if (listFiles?.Count() > 0)
                    {
                        foreach (var item in listFiles)
                        {
                            await _fileSyncOperationService.SetDeletedAsync(item.BlobId, true);
                        }
                    }

                    // Actual file deleted
                    listFiles = _fileSyncOperationService.ListOrderedBeforeOpenedAt(DateTimeOffset.Now, batchsize, true);
                    if (listFiles?.Count() > 0) // remove files marked as deleted
                    {
                        foreach (FileSyncOperation filesync in listFiles)
                        {
                            bool deletedBlob = false;
                            // A file that is already missing counts as deleted, so its record is
                            // still removed. If DeleteFileFromDocument returns false, the record
                            // stays and the file is tried again on a later run.
                            if (_fileAggregation.IsFileExistsInDocument(filesync.BlobId, filesync.BlobType))
                            {
                                deletedBlob = _fileAggregation.DeleteFileFromDocument(filesync.BlobId, filesync.BlobType);
                            }
                            else
                            {
                                deletedBlob = true;
                            }
                            if (deletedBlob)
                                await _fileSyncOperationService.RemoveAsync(filesync.BlobId);
                            // Becomes true once any record has been removed. Cancellation is
                            // checked only after each removal in this pass, never in pass one.
                            bUpdated |= deletedBlob;
                            if (token.IsCancellationRequested)
                                break;
                        }
                        return bUpdated;
                    }
                    // Also returned when pass one flagged records but pass two found none, so
                    // false does not mean nothing changed.
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }, token);
        }

        #endregion Remove file needed to be deleted

        #region Download shared items

        /// <summary>
        /// Download images of shared items that are not downloaded or with an error.
        /// </summary>
        public async Task<bool> DownloadBlobFileForSharedItemsAsync(IEnumerable<SharingDocument> listSharingItem, bool trash, CancellationToken token)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                // Null or empty input returns false before any record is touched. The trash flag
                // is not read in this method.
                if (listSharingItem == null)
                    return false;
                if (listSharingItem.Count() == 0)
                    return false;

                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                foreach (SharingDocument item in listSharingItem)
                {
                    // Only the JPG image of each shared item is queued. Items without an image id
                    // are skipped.
                    if (item.BlobImageId != null)
                    {
                        var op = await _AddBobFileNotExistAsync(item.BlobImageId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                            listFileJPGSync.Add(op);
                    }
                }
                // True if at least one image was downloaded in this run.
                bool bUpdated = await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);

                return bUpdated;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Download shared items

        #region Download global notif items

        /// <summary>
        /// Download thumbnails of global notifications that are not downloaded or with an error.
        /// </summary>
        public async Task<bool> DownloadBlobFileForGlobalNotificationAsync(IEnumerable<GlobalNotification> listGlobalNotification, CancellationToken token)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (listGlobalNotification == null)
                    return false;
                if (listGlobalNotification.Count() == 0)
                    return false;

                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                foreach (GlobalNotification item in listGlobalNotification)
                {
                    // Only the thumbnail id of each notification is considered, with the JPG type
                    // for filtering and for any new record.
                    if (item.BlobThumbnailId != null)
                    {
                        var op = await _AddBobFileNotExistAsync(item.BlobThumbnailId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                            listFileJPGSync.Add(op);
                    }
                }
                // Uses the per-id thumbnail token path rather than the five-at-a-time image path.
                bool bUpdated = await _DownloadBlobThumbnailFromAzureCloud(listFileJPGSync, BlobImageType.IMAGEJPG, token);

                return bUpdated;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Download global notif items


        #region Download note page items

        /// <summary>
        /// Download image and ink per page that are not downloaded or with an error.
        /// </summary>
        public async Task<bool> DownloadBlobFileForNotePagesAsync(IEnumerable<NotePage> listNotePages, bool trash, CancellationToken token)
        {
            // Downloads note page images first and ink layers second, and returns true if either
            // pass downloaded anything. Both passes always run, even when the first downloaded
            // nothing.
            bool bUpdated = false;
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (listNotePages == null)
                    return false;
                if (listNotePages.Count() == 0)
                    return false;

                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                foreach (NotePage page in listNotePages)
                {
                    // Pass one: JPG page images, keyed by the bare BlobImageId.
                    if (page.BlobImageId != null)
                    {
                        var op = await _AddBobFileNotExistAsync(page.BlobImageId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                            listFileJPGSync.Add(op);
                    }
                }
                // The image pass finishes, including its progress reset and updates, before any
                // layer record is looked up.
                bUpdated = await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);

                List<FileSyncOperation> listFilePNGSync = new List<FileSyncOperation>();
                foreach (NotePage page in listNotePages)
                {
                    if (page.BlobLayerId != null)
                    {
                        // Layer records are stored under "L" plus the layer id, so a layer never
                        // shares a record with an image of the same id. For layer id "abc" the
                        // record is "Labc". The L characters are removed from the returned
                        // record's BlobId so the layer token service is asked for "abc". The
                        // download helper then adds "L" back before updating the record.
                        var op = await _AddBobFileNotExistAsync("L" + page.BlobLayerId, BlobImageType.IMAGEPNG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                        {
                            op.BlobId = op.BlobId.Replace("L", "");
                            listFilePNGSync.Add(op);
                        }
                    }
                }
                // Combined with OR, so one successful image download is enough for a true result
                // even if every layer failed.
                bool result = await _DownloadBlobFileFromAzureCloudAsync(listFilePNGSync, BlobImageType.IMAGEPNG, token);
                bUpdated |= result;
                
                return bUpdated;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Download image and ink of a note page that are not downloaded or with an error.
        /// </summary>
        public async Task<bool> DownloadBlobFileForANotePageAsync(string notepageid, bool trash, CancellationToken token)
        {
            try
            {
                // Offline or a null id returns false before the page is fetched.
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (notepageid == null)
                    return false;

                var notePageService = _containerService.Resolve<INotePageService>();
                // If GetByIdAsync yields null, the list holds a null page. Reading its image id
                // then throws, and the catch returns false.
                var listNotePages = new List<NotePage> { await notePageService.GetByIdAsync(notepageid) };

                return await DownloadBlobFileForNotePagesAsync(listNotePages, trash, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Download image and ink per note pages that are not downloaded or with an error, ordered by page number.
        /// </summary>
        public async Task<bool> DownloadBlobFileForNotePagesAsync(string noteid, bool trash, CancellationToken token)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (noteid == null)
                    return false;

                var notePageService = _containerService.Resolve<INotePageService>();
                // Pages come back in page order, filtered by the trash flag, so images are queued
                // and downloaded in that order, in chunks of five.
                var listNotePages = notePageService.ListOrderedByPageFromParentId(noteid, trash);

                return await DownloadBlobFileForNotePagesAsync(listNotePages, trash, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Download note page items

        #region Download card page items

        /// <summary>
        /// Download image and ink per page that are not downloaded or with an error.
        /// </summary>
        public async Task<bool> DownloadBlobFileForCardPagesAsync(IEnumerable<CardPage> listCardPages, bool trash, CancellationToken token)
        {
            // Same two-pass pattern as the note page overload: JPG images first, then PNG layers
            // under "L"-prefixed record ids. The result is true if either pass downloaded
            // something.
            bool bUpdated = false;
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (listCardPages == null)
                    return false;
                if (listCardPages.Count() == 0)
                    return false;

                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                foreach (CardPage page in listCardPages)
                {
                    if (page.BlobImageId != null)
                    {
                        var op = await _AddBobFileNotExistAsync(page.BlobImageId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                            listFileJPGSync.Add(op);
                    }
                }
                bUpdated = await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);

                List<FileSyncOperation> listFilePNGSync = new List<FileSyncOperation>();
                foreach (CardPage page in listCardPages)
                {
                    if (page.BlobLayerId != null)
                    {
                        // For layer id "abc" the record is "Labc", and the token request uses
                        // "abc". The download helper restores the prefix before updating the
                        // record.
                        var op = await _AddBobFileNotExistAsync("L" + page.BlobLayerId, BlobImageType.IMAGEPNG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                        {
                            op.BlobId = op.BlobId.Replace("L", "");
                            listFilePNGSync.Add(op);
                        }
                    }
                }
                bUpdated |= await _DownloadBlobFileFromAzureCloudAsync(listFilePNGSync, BlobImageType.IMAGEPNG, token);
                return bUpdated;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Download image and ink of a card page that are not downloaded or with an error.
        /// </summary>
        public async Task<bool> DownloadBlobFileForACardPageAsync(string cardpageid, bool trash, CancellationToken token)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (cardpageid == null)
                    return false;

                var cardPageService = _containerService.Resolve<ICardPageService>();
                // If GetByIdAsync yields null, the list holds a null page. Reading it throws, and
                // the catch returns false.
                var listCardPages = new List<CardPage> { await cardPageService.GetByIdAsync(cardpageid) };

                return await DownloadBlobFileForCardPagesAsync(listCardPages, trash, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Download image and ink per card pages that are not downloaded or with an error, ordered by page number.
        /// </summary>
        public async Task<bool> DownloadBlobFileForCardPagesAsync(string cardid, bool trash, CancellationToken token)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (cardid == null)
                    return false;

                var cardPageService = _containerService.Resolve<ICardPageService>();
                // Pages of the card in page order, with the trash flag passed through, so
                // downloads follow page order.
                var listCardPages = cardPageService.ListOrderedByPageFromParentId(cardid, trash);

                return await DownloadBlobFileForCardPagesAsync(listCardPages, trash, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Download card page items

        #region Functions using stored files to display thumbnail images
        /// <summary>
        /// Check and extracts a batch of blob id from the list supplied that has successfully downloaded from azure.
        /// </summary>
        public Task<IEnumerable<string>> GetListOfBlobImagesDownloadedOnDeviceFromList(IEnumerable<string> listAllBlobIds, CancellationToken token)
        {
            // Runs synchronously and returns an already completed task. It keeps only ids whose
            // JPG file exists locally and is not empty, in input order. A null list or an
            // exception returns null rather than a task, so a caller must check the result for
            // null before awaiting it.
            try
            {
                List<string> listBlobIds = new List<string>();
                if (listAllBlobIds == null)
                    return null;
                foreach (string blobid in listAllBlobIds)
                {
                    if (_fileAggregation.IsFileExistsInDocumentAndIsNotEmpty(blobid, BlobImageType.IMAGEJPG))
                    {
                        listBlobIds.Add(blobid);
                    }
                }
                return Task.FromResult<IEnumerable<string>>(listBlobIds.AsEnumerable());
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion Functions using stored files to display thumbnail images

        #region Download flashcard deck page items

        /// <summary>
        /// Download image and ink per flash card deck pages that are not downloaded or with an error, ordered by page number.
        /// </summary>
        public async Task<bool> DownloadBlobFileForFlashCardFolderPagesAsync(IEnumerable<string> listBlobId, bool trash, CancellationToken token)
        {
            try
            {
                // Takes blob ids directly rather than pages. Null ids inside the list are skipped.
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (listBlobId == null)
                    return false;
                if (listBlobId.Count() == 0)
                    return false;

                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                foreach (string blobid in listBlobId)
                {
                    if (blobid != null)
                    {
                        var op = await _AddBobFileNotExistAsync(blobid, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                            listFileJPGSync.Add(op);
                    }
                }
                // True if at least one image was downloaded. Ids already synced were filtered out
                // above and do not count.
                return await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Download image that are not downloaded or with an error for flashcard deck pages.
        /// </summary>
        public async Task<bool> DownloadBlobFileForFlashCardPagesAsync(IEnumerable<FlashCardPage> listFlashCardPages, bool trash, CancellationToken token)
        {
            try
            {
                // Only JPG page images are queued. Flash card pages have no layer pass here.
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (listFlashCardPages == null)
                    return false;
                if (listFlashCardPages.Count() == 0)
                    return false;

                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                foreach (FlashCardPage page in listFlashCardPages)
                {
                    if (page.BlobImageId != null)
                    {
                        var op = await _AddBobFileNotExistAsync(page.BlobImageId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                            listFileJPGSync.Add(op);
                    }
                }
                return await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Download image that are not downloaded or with an error of a flashcard deck pages, ordered by page number.
        /// </summary>
        public async Task<bool> DownloadBlobFileForFlashCardPagesAsync(string flashcardid, bool trash, CancellationToken token)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (flashcardid == null)
                    return false;

                var flashcardPageService = _containerService.Resolve<IFlashCardPageService>();
                // Pages of the flash card in page order, filtered by the trash flag, then passed
                // to the list overload, which checks connectivity again.
                var listFlashCardPages = flashcardPageService.ListOrderedByPageFromParentId(flashcardid, trash);

                return await DownloadBlobFileForFlashCardPagesAsync(listFlashCardPages, trash, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Download flashcard deck page items

        #region Download flashcard deck items
        /// <summary>
        /// Collects JPG page images from every flash card in a folder, then downloads them all in
        /// one run. Cancellation stops collection after the current card's pages. The ids gathered
        /// so far are still handed to the download helper. If the token is already cancelled at
        /// that point, awaiting the helper throws and the catch returns false.
        /// </summary>
        public async Task<bool> DownloadBlobFileForFlashCardDeckPagesAsync(string flashcardFolderId, bool trash, CancellationToken token)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (flashcardFolderId == null)
                    return false;

                var flashcardPageService = _containerService.Resolve<IFlashCardPageService>();
                var flashcardService = _containerService.Resolve<IFlashCardService>();


                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                var listFlashCards = flashcardService.ListByParentId(flashcardFolderId, trash);
                // A null card list returns false, while an empty one reaches the helper, which
                // also returns false.
                if (listFlashCards == null) return false;
                foreach (var flashcard in listFlashCards)
                {
                    var listFlashCardPages = flashcardPageService.ListOrderedByPageFromParentId(flashcard.Id, trash);

                    if (listFlashCardPages != null)
                    {
                        foreach (FlashCardPage page in listFlashCardPages)
                        {
                            if (page.BlobImageId != null)
                            {
                                var op = await _AddBobFileNotExistAsync(page.BlobImageId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                                if (op != null)
                                    listFileJPGSync.Add(op);
                            }
                        }
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                }
                return await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Download flashcard deck items

        #region Download for a memo page

        /// <summary>
        /// Download image that are not downloaded or with an error for a memo page.
        /// </summary>
        public async Task<bool> DownloadBlobFileForMemoPageAsync(string memoid, bool trash, CancellationToken token)
        {
            // Queues a memo page's image only when its deleted state matches the trash flag.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (memoid == null)
                    return false;

                var memopageservice = _containerService.Resolve<IMemoPageService>();
                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                var memopage = await memopageservice.GetByIdAsync(memoid);
                if (memopage != null)
                {
                    // Matches when the trash flag and the page's deleted state agree. With trash
                    // false and DeletedDate set, both tests fail and nothing is queued. The helper
                    // then gets an empty list and returns false.
                    bool wastrash = (trash && memopage.DeletedDate.HasValue);
                    bool notrash = (!trash && !memopage.DeletedDate.HasValue);
                    if (memopage.BlobImageId != null && (wastrash || notrash))
                    {
                        var op = await _AddBobFileNotExistAsync(memopage.BlobImageId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                            listFileJPGSync.Add(op);
                    }
                    return await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);
                }

            }
            catch (Exception)
            {
                return false;
            }
            // Reached when no memo page was found for the id.
            return false;
        }

        /// <summary>
        /// Download image that are not downloaded or with an error for all memo pages.
        /// </summary>
        public async Task<bool> DownloadBlobFileForAllMemoPagesAsync(bool trash, CancellationToken token)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                var memopageservice = _containerService.Resolve<IMemoPageService>();
                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                // Pages newest first, so the most recent memo images are queued, and downloaded,
                // ahead of older ones.
                var listMemopages = memopageservice.ListOrderedByCreationDateDesc(trash);
                if (listMemopages == null) return false;
                foreach (var memopage in listMemopages)
                {
                    if (memopage.BlobImageId != null)
                    {
                        var op = await _AddBobFileNotExistAsync(memopage.BlobImageId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                            listFileJPGSync.Add(op);
                    }
                    // Cancellation stops collection only. The collected ids still go to the
                    // download helper.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                }
                return await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion Download for a memo page

        #region Download for a calendar page

        /// <summary>
        /// Download image that are not downloaded or with an error for a calendar page.
        /// </summary>
        public async Task<bool> DownloadBlobFileForCalendarPageAsync(string calendarpageId, bool trash, CancellationToken token)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                var calendarpageservice = _containerService.Resolve<ICalendarPageService>();
                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                // There is no null check on the id here, and it is passed directly to the page
                // service.
                var calendarpage = await calendarpageservice.GetByIdAsync(calendarpageId);
                if (calendarpage != null)
                {
                    // Same trash test as for memo pages: the page's deleted state must match the
                    // flag.
                    bool wastrash = (trash && calendarpage.DeletedDate.HasValue);
                    bool notrash = (!trash && !calendarpage.DeletedDate.HasValue);
                    if (calendarpage.BlobImageId != null && (wastrash || notrash))
                    {
                        var op = await _AddBobFileNotExistAsync(calendarpage.BlobImageId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                            listFileJPGSync.Add(op);
                    }
                    return await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);
                }

            }
            catch (Exception)
            {
                return false;
            }
            // Reached when no calendar page was found.
            return false;
        }

        /// <summary>
        /// Download image that are not downloaded or with an error for the calendar pages of an agenda month.
        /// </summary>
        public async Task<bool> DownloadBlobFileForAgendaMonthPagesAsync(string agendaId, int year, int month, bool trash, CancellationToken token)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                var calendarpageservice = _containerService.Resolve<ICalendarPageService>();
                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                // The first day of the month at midnight with a zero UTC offset. A month or year
                // out of range makes the constructor throw, and the catch returns false.
                DateTimeOffset startDate = new DateTimeOffset(year, month, 1, 0, 0, 0, TimeSpan.FromHours(0));
                // The window always spans 31 days from day 1. For a 30-day month it ends on day 2
                // of the next month, and for a 28-day month on day 4. Whether the end is inclusive
                // is decided by the page service.
                var listCalendarPages = calendarpageservice.ListOrderedInDateRangeFromParentId(agendaId, startDate, startDate.AddDays(31), trash);
                if (listCalendarPages == null) return false;
                foreach (var calendarpage in listCalendarPages)
                {
                    if (calendarpage.BlobImageId != null)
                    {
                        var op = await _AddBobFileNotExistAsync(calendarpage.BlobImageId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                        if (op != null)
                            listFileJPGSync.Add(op);
                    }
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                }
                return await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion Download for a calendar page

        #region Download shared item

        /// <summary>
        /// Downloads a shared zip with a read token requested for the zip id, contact and table
        /// type, and extracts it into documents. On success, each listed image id without a record
        /// gets one with TO_SYNC_NONE and priority 0. Later download passes then see those images
        /// as synced and skip them. Returns true only when the zip download returned ER_NONE.
        /// </summary>
        public async Task<bool> DownloadBlobFileForSharedZipPagesAsync(SharingZipDTO sharingZipDTO, string contactId,
            IEnumerable<string> listBlobImageId,  CancellationToken token = default)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (sharingZipDTO == null)
                    return false;

                var privateBlobToken = await _containerService.Resolve<IBlobSharingZipTokenService>()
                    .GetBlobSharingZipReadContainerTokenAsync(sharingZipDTO.ZipId, contactId, sharingZipDTO.TableType);

                // Uses the token's Item directly. Any exception on the way, including from an
                // unsuccessful token response, ends in the catch and returns false.
                CloudErrorType downloadResult = await _fileAggregation
                    .DownloadZipFileAndExtractToDocument(sharingZipDTO, privateBlobToken.Item.UrlToken, token);

                if (downloadResult == CloudErrorType.ER_NONE)
                {
                    foreach (var blobId in listBlobImageId)
                    {
                        // Existing records are left as they are, so an id with a pending download
                        // or error keeps that state even though the zip supplied the file.
                        if (await _fileSyncOperationService.GetByIdAsync(blobId) == null)
                        {
                            await _fileSyncOperationService.AddAsync(blobId, CloudOperationType.TO_SYNC_NONE, BlobImageType.IMAGEJPG, 0);
                        }
                    }
                }

                return downloadResult == CloudErrorType.ER_NONE ? true : false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Download image that are not downloaded or with an error for shared pages.
        /// </summary>
        public async Task<bool> DownloadBlobFileForSharedNotePagesAsync(string sharedid, CancellationToken token = default)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (sharedid == null)
                    return false;

                var sharedService = _containerService.Resolve<ISharingDocumentService>();
                // Shared note pages for the given parent, not from trash, delegated to the
                // shared-items download of their JPG images.
                var docs = sharedService.ListOrderedByParentId(sharedid, sync_shared.Services.OpenAPI.v1.TableTypeDef.NOTEPAGE, false);

                return await DownloadBlobFileForSharedItemsAsync(docs, false, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Download image that are not downloaded or with an error for shared card pages.
        /// </summary>
        public async Task<bool> DownloadBlobFileForSharedCardPagesAsync(string sharedid, CancellationToken token = default)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (sharedid == null)
                    return false;

                var sharedService = _containerService.Resolve<ISharingDocumentService>();
                // Same as for shared note pages, with the card page table type.
                var docs = sharedService.ListOrderedByParentId(sharedid, sync_shared.Services.OpenAPI.v1.TableTypeDef.CARDPAGE, false);

                return await DownloadBlobFileForSharedItemsAsync(docs, false, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Download image that are not downloaded or with an error for shared flashcard pages.
        /// </summary>
        public async Task<bool> DownloadBlobFileForSharedFlashCardPagesAsync(string sharedid, CancellationToken token = default)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (sharedid == null)
                    return false;

                var sharedService = _containerService.Resolve<ISharingDocumentService>();
                // Same as for shared note pages, with the flash card page table type.
                var docs = sharedService.ListOrderedByParentId(sharedid, sync_shared.Services.OpenAPI.v1.TableTypeDef.FLASHCARDPAGE, false);

                return await DownloadBlobFileForSharedItemsAsync(docs, false, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Download image that are not downloaded or with an error for shared flashcard deck pages.
        /// </summary>
        public async Task<bool> DownloadBlobFileForSharedFlashCardDeckPagesAsync(string sharedfolderid, CancellationToken token = default)
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return false;

                if (sharedfolderid == null)
                    return false;

                var sharedService = _containerService.Resolve<ISharingDocumentService>();

                List<FileSyncOperation> listFileJPGSync = new List<FileSyncOperation>();
                // Lists the shared flash cards of the folder unordered, then each card's pages in
                // order, and queues every page image before one download run.
                var docs = sharedService.ListNotOrderedByParentId(sharedfolderid, sync_shared.Services.OpenAPI.v1.TableTypeDef.FLASHCARD, false);
                if (docs == null) return false;
                foreach (var doc in docs)
                {
                    var docpages = sharedService.ListOrderedByParentId(doc.Id, sync_shared.Services.OpenAPI.v1.TableTypeDef.FLASHCARDPAGE, false);
                    if (docpages != null)
                    {
                        foreach (var docpage in docpages)
                        {
                            if (docpage.BlobImageId != null)
                            {
                                var op = await _AddBobFileNotExistAsync(docpage.BlobImageId, BlobImageType.IMAGEJPG, CloudOperationType.TO_SYNC_DOWNLOAD); // add file to sync list (if error on it)
                                if (op != null)
                                    listFileJPGSync.Add(op);
                            }
                        }
                        // Cancellation stops collection after the current card. The images already
                        // collected are still passed on for download.
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                }
                return await _DownloadBlobFileFromAzureCloudAsync(listFileJPGSync, BlobImageType.IMAGEJPG, token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Download user corpus
        /// <summary>
        /// Refreshes the user's local corpus when the server reports a newer last-updated time than
        /// previousdate. It returns that server time on success. It returns null when offline, when
        /// the id is null, when nothing is newer, when the token is missing, on failure or on an
        /// exception.
        /// </summary>
        public async Task<DateTimeOffset?> DownloadBlobUserCorpusAsync(string userId, DateTimeOffset? previousdate, CancellationToken token)
        {
            DateTimeOffset? lastDate = null;
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return null;
                if (userId == null)
                    return null;

                var result = await _containerService.Resolve<IBlobCorpusTokenService>()
                    .GetBlobCorpusReadTokenAsync();

                // Proceeds only when the token request succeeded and returned a non-empty url
                // token. An empty token leaves the local corpus untouched.
                if (result.Success && !String.IsNullOrEmpty(result.Item.UrlToken))
                {
                    if (result.Item.LastUpdatedDate != null)
                    {
                        // A null previousdate always triggers a refresh. When previousdate equals
                        // the server time, the test is false, nothing is deleted and the method
                        // returns null.
                        if ((previousdate == null || previousdate < result.Item.LastUpdatedDate))
                        {
                            // The local corpus is deleted before downloading. If the download
                            // fails, it is deleted again below, so a failed refresh leaves no
                            // corpus behind.
                            _fileAggregation.DeleteCorpusFromCorpus(userId);

                            // The result of this download is not checked. Success is decided by
                            // the next call, which requests a new token and downloads the corpus
                            // again.
                            await _fileAggregation
                                .DownloadBlobCorpusToCorpus(userId, result.Item.UrlToken, token);
                            if (await _DownloadBlobUserCorpusFromAzureCloud(userId, token))
                            {
                                // Only a confirmed download returns the server time, so a later
                                // call with this value as previousdate will not download again.
                                lastDate = result.Item.LastUpdatedDate;
                            }
                            else
                            {
                                _fileAggregation.DeleteCorpusFromCorpus(userId);
                            }
                        }
                    }
                }
                return lastDate;
            }
            catch (Exception)
            {
                // Exceptions return null, the same as when nothing was newer.
                return null;
            }
        }
        #endregion

        #endregion
    }
}
