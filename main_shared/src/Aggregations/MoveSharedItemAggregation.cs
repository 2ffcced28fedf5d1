/*
 * Turns items another user shared into the receiver's own flashcards, flashcard folders, notes and
 * cards inside a chosen destination folder. Each public method handles one kind of shared item in
 * one of two forms. In the zip form the content is read from a downloaded JSON zip. In the plain
 * form the content is spread over sharing documents linked by parent id. Every method checks the
 * destination folder, validates each item's sharing document and table type, fetches missing
 * images, builds new local records with fresh GUIDs, saves pages before their parent and moves the
 * parent into the folder. A failed move is rolled back, while a successful one has its sharing
 * records removed. The private helpers below parse document JSON, build the models and delete
 * records.
 */
using DryIoc;
using main_shared.Domain.Aggregations;
using main_shared.Domain.Models.Sharing;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO;
using Newtonsoft.Json;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Services;
using sync_shared.Domain.Services.Blobs;
using sync_shared.Services.OpenAPI.v1;
using sync_shared.Services.OpenAPI.v2;
using TableTypeDef = sync_shared.Services.OpenAPI.v1.TableTypeDef;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace main_shared.Aggregations
{
    /// <summary>
    /// Keeps no per-call state: the fields are set once in the constructor and never changed, and
    /// each public method builds its own error list, so one call's results do not mix with
    /// another's.
    /// </summary>
    public class MoveSharedItemAggregation : IMoveSharedItemAggregation
    {
        /// <summary>
        /// DryIoc container that every method resolves its data services from at call time; the
        /// blob synchronisation helper receives the same container.
        /// </summary>
        private readonly IContainer _containerService;
        /// <summary>
        /// Turns a newly built flashcard, note or card into the HomeItemDTO that the move calls and
        /// the rollback helpers take as input.
        /// </summary>
        private readonly IMapperAggregation _mapperAggregation;
        /// <summary>
        /// Local file helper: checks whether a zip or an image is already downloaded, reads the zip
        /// JSON, copies page images under new ids and clears a share's zip folder.
        /// </summary>
        private readonly IFileAggregation _fileAggregation;
        /// <summary>
        /// Fetches missing page images, either for one zip share or for a list of page sharing
        /// documents.
        /// </summary>
        private readonly IBlobFileSynchroAggregation _blobFileSynchronisationService;
        /// <summary>
        /// Delay passed to SyncTableAsync by the two folder moves before they read any sharing
        /// document.
        /// </summary>
        private readonly TimeSpan _delayQuickSynchro;

        public MoveSharedItemAggregation(IContainer container)
        {
            _containerService = container;
            // The mapper and the file helper are created directly with new rather than resolved
            // from the container.
            _mapperAggregation = new MapperAggregation();
            _fileAggregation = new FileAggregation();
            // Only the blob synchronisation helper is handed the container, which it needs to
            // reach its own services.
            _blobFileSynchronisationService = new BlobFileSynchroAggregation(_containerService);
            // With delayMinutes at 0, delaySeconds is 1 - 0 * 60 = 1, so the TimeSpan is 1 second.
            // For any minute count m the total is m * 60 + (1 - m * 60) = 1 second, because
            // TimeSpan folds a negative seconds value into the minutes. For example, m = 2 gives 2
            // minutes and -119 seconds, which is still 1 second.
            int delayMinutes = 0;
            int delaySeconds = 1 - delayMinutes * 60;
            _delayQuickSynchro = new TimeSpan(0, delayMinutes, delaySeconds);
        }

        /// <summary>
        /// Move shared Flashcard Zip in Folder
        /// </summary>
        /// <param name="listFlashcardSharedItemDTO">The list of Flashcard DTO shared items</param>
        /// <param name="folderId">The destination parent folder id</param>
        /// <param name="token">cancellation token</param>
        /// <returns>The list of error flashcard DTO shared items, null if errors</returns>
        public async Task<IEnumerable<SharedItemDTO>> MoveSharedFlashCardZipInFolder(IEnumerable<SharedItemDTO> listFlashcardSharedItemDTO, string folderId, CancellationToken token = default)
        {
            // Any exception thrown below makes the method return null. This covers a failed token
            // request, an unreadable zip or a service error. Items handled before the throw stay
            // moved, and their sharing records stay deleted.
            try
            {
                // Collects every input item that could not be moved. An empty list on return means
                // every item was moved.
                List<SharedItemDTO> listErrorSharedItemDTO = new List<SharedItemDTO>();
                // The services are resolved once here and reused for every item in the loop below.
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var fcPageservice = _containerService.Resolve<IFlashCardPageService>();
                var fcFolderService = _containerService.Resolve<IFlashCardFolderService>();
                var fcService = _containerService.Resolve<ISharedFlashCardsService>();

                // The destination must exist as a flashcard folder. If it does not, nothing is
                // written and the whole input is returned as errors.
                FlashCardFolder rootFolder = await fcFolderService.GetByIdAsync(folderId);
                if (rootFolder == null)
                {
                    listErrorSharedItemDTO.AddRange(listFlashcardSharedItemDTO);
                    return listErrorSharedItemDTO;
                }

                // Items are handled one at a time. A failure skips only the current item through
                // continue, and the loop goes on with the next one.
                foreach (SharedItemDTO item in listFlashcardSharedItemDTO)
                {
                    // The item's Id is the id of its sharing document. That document must exist
                    // and carry the zip flashcard table type, so an item passed to the wrong move
                    // method is rejected here.
                    SharingDocument flashCardSharingDocument = await sharingDocumentService.GetByIdAsync(item.Id);
                    if (flashCardSharingDocument == null || flashCardSharingDocument.TableType != TableTypeDef.SharingZipFlashCard)
                    {
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // The local zip is looked up by the sharing document's BlobImageId but
                    // downloaded and read by the DTO's ZipId. The download runs only when the
                    // import folder does not already hold the JSON zip.
                    if (!_fileAggregation.IsJsonZipExistsInImportFolder(flashCardSharingDocument.BlobImageId))
                    {
                        // Requests a read token for the sender's zip container from the zip id,
                        // the sender's contact id and the table type. Its UrlToken is what
                        // authorises the download on the next line.
                        var blobToken = await _containerService.Resolve<IBlobSharingZipTokenService>().GetBlobSharingZipReadContainerTokenAsync(item.SharingItemZipDTO.ZipId, item.SharingItemZipDTO.FromContactId, item.SharingItemZipDTO.TableType);
                        CloudErrorType blobError = await _fileAggregation.DownloadJsonZipFileToDocument(item.SharingItemZipDTO, blobToken.Item.UrlToken, token);
                        // Any result other than Ok rejects the item before any local record has
                        // been created.
                        if (blobError != CloudErrorType.Ok)
                        {
                            listErrorSharedItemDTO.Add(item);
                            continue;
                        }
                    }
                    // Reads the flashcard fields and its ListPage entries from the zip JSON. The
                    // image ids of the pages come from those entries.
                    JsonSharingZipFlashCard jsonSharingFlashCard = _fileAggregation.GetFlashCardZipJsonSharingZipFlashCard(item.SharingItemZipDTO.ZipId, token);
                    // Starts true and turns false if any listed image is missing locally. The loop
                    // checks every id without stopping early: with three ids and only the second
                    // missing, the flag is still false after all three checks.
                    bool allImagesExist = true;
                    foreach (var imageId in item.ListBlobImageId)
                    {
                        if (!_fileAggregation.IsFileExistsInDocument(imageId, BlobImageType.FlashCardPage))
                        {
                            allImagesExist = false;
                        }
                    }
                    if (!allImagesExist)
                    {
                        // A single call downloads all the listed page images for this zip share. A
                        // false result rejects the item before any record is written.
                        if (!await _blobFileSynchronisationService.DownloadBlobFileForSharedZipPagesAsync(item.SharingItemZipDTO, item.SharingItemZipDTO.FromContactId, item.ListBlobImageId, token))
                        {
                            listErrorSharedItemDTO.Add(item);
                            continue;
                        }
                    }

                    // The new flashcard gets a fresh GUID, so it never reuses the sender's id. Its
                    // pages are tied to it through destinationFlashCard.Id.
                    FlashCard destinationFlashCard = FlashCardFromJsonFlashCardSharing(jsonSharingFlashCard);
                    IEnumerable<FlashCardPage> flashCardPages = ListFlashCardPageInFlashCardFromListJsonFlashCardPageSharing(jsonSharingFlashCard.ListPage, destinationFlashCard.Id);

                    foreach (var page in flashCardPages)
                    {
                        // Each page image gets a new GUID. The copy stores the image under that id
                        // and removes the image under the old id.
                        string newImageId = Guid.NewGuid().ToString();
                        _fileAggregation.CopyImageFromDocumentToDocumentAndDeleteOldImage(page.BlobImageId, newImageId, BlobImageType.FlashCardPage);

                        // Queues a Create sync operation for the new image id. The rollback helper
                        // removes this entry again by the same image id if the move fails.
                        await _containerService.Resolve<IFileSyncOperationService>().AddAsync(newImageId, CloudOperationType.Create, BlobImageType.FlashCardPage, 100);

                        // The page must point at the new image id before it is saved, because the
                        // file under its old id was removed by the copy above.
                        page.BlobImageId = newImageId;
                        await fcPageservice.AddAsync(page);
                    }

                    // The pages are saved first and the flashcard after them, so all records exist
                    // locally before the move is attempted.
                    await flashCardService.AddAsync(destinationFlashCard);

                    // The move returns the items it could not move. Both a null result and a
                    // non-empty result count as a failed move.
                    IEnumerable<HomeItemDTO> moveError = await fcService.MoveFlashCards(new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationFlashCard) }, folderId);
                    if (moveError == null || moveError.Count() > 0)
                    {
                        // On failure, the returned items are rolled back; when the result is null,
                        // the new flashcard itself is rolled back. This deletes the flashcard, its
                        // pages and their queued image syncs. The item is then reported as an
                        // error, and its sharing document is kept.
                        await DeleleteFlashCardList(moveError ?? new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationFlashCard) });
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // The sharing record and the local zip folder are cleared once the move
                    // succeeded. A rolled-back item is reported in the error list and kept.
                    await sharingDocumentService.DeleteAsync(flashCardSharingDocument.Id);
                    // Cleared by BlobImageId, the same key the import folder check used at the
                    // start of this item.
                    _fileAggregation.CleanShareZipFolder(flashCardSharingDocument.BlobImageId);
                }
                // Only rejected items are returned; moved items are not listed.
                return listErrorSharedItemDTO;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Move shared Flashcard in Folder
        /// </summary>
        /// <param name="listFlashcardSharedItemDTO">The list of Flashcard DTO shared items</param>
        /// <param name="folderId">The destination parent folder id</param>
        /// <param name="token">cancellation token</param>
        /// <returns>The list of error flashcard DTO shared items, null if errors</returns>
        public async Task<IEnumerable<SharedItemDTO>> MoveSharedFlashCardInFolder(IEnumerable<SharedItemDTO> listFlashcardSharedItemDTO, string folderId, CancellationToken token = default)
        {
            // Follows the same error contract as the zip variant: rejected items are returned, and
            // any thrown exception returns null.
            try
            {
                List<SharedItemDTO> listErrorSharedItemDTO = new List<SharedItemDTO>();
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var fcPageservice = _containerService.Resolve<IFlashCardPageService>();
                var fcFolderService = _containerService.Resolve<IFlashCardFolderService>();
                var fcService = _containerService.Resolve<ISharedFlashCardsService>();

                // The destination folder is checked before any sharing document is read. A missing
                // folder rejects every item without writing anything.
                FlashCardFolder rootFolder = await fcFolderService.GetByIdAsync(folderId);
                if (rootFolder == null)
                {
                    listErrorSharedItemDTO.AddRange(listFlashcardSharedItemDTO);
                    return listErrorSharedItemDTO;
                }

                foreach (SharedItemDTO item in listFlashcardSharedItemDTO)
                {
                    SharingDocument flashCardSharingDocument = await sharingDocumentService.GetByIdAsync(item.Id);
                    // Only plain flashcard documents pass this check. The card data sits in this
                    // document's JsonItem, and each page sits in a child document of type
                    // FlashCardPage.
                    if (flashCardSharingDocument == null || flashCardSharingDocument.TableType != TableTypeDef.FlashCard)
                    {
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // Parsing trims the outer characters of JsonItem. A malformed or too short
                    // value throws here, before any write, and the whole call then returns null.
                    JsonSharingFlashCard jsonFlashCardSharing = JsonFlashCardFromSharingFlashCardDocument(flashCardSharingDocument);
                    // Builds the page JSON from every FlashCardPage document whose parent is this
                    // flashcard document. Each page carries the BlobImageId of its own document.
                    IEnumerable<JsonSharingFlashCardPage> listJsonFlashCardPageSharing = ListJsonFlashCardPageFromParentSharingFlashCard(flashCardSharingDocument.Id, sharingDocumentService);

                    // The same child documents are listed again as a List. This list drives the
                    // image download and, after a successful move, the deletion of these records.
                    List<SharingDocument> listSharingDocumentToDownload = sharingDocumentService.ListNotOrderedByParentId(flashCardSharingDocument.Id, TableTypeDef.FlashCardPage).ToList();
                    // The null-conditional Count yields false for a null list as well as for an
                    // empty one, so both skip the download.
                    if (listSharingDocumentToDownload?.Count > 0)
                    {
                        // Fetches the page images of these child documents into local storage.
                        await _blobFileSynchronisationService.DownloadBlobFileForSharedItemsAsync(listSharingDocumentToDownload, false, token);
                    }

                    // The new flashcard and its pages get fresh GUIDs. Unlike the zip path, the
                    // pages keep the shared image ids unchanged instead of copying the images
                    // under new ids.
                    FlashCard destinationFlashCard = FlashCardFromJsonFlashCardSharing(jsonFlashCardSharing);
                    IEnumerable<FlashCardPage> flashCardPages = ListFlashCardPageInFlashCardFromListJsonFlashCardPageSharing(listJsonFlashCardPageSharing, destinationFlashCard.Id);

                    // As in the zip path, the pages are saved before their flashcard.
                    foreach (var page in flashCardPages)
                    {
                        await fcPageservice.AddAsync(page);
                    }

                    await flashCardService.AddAsync(destinationFlashCard);

                    // Moves the new flashcard into folderId. A null or non-empty result triggers
                    // the rollback below.
                    IEnumerable<HomeItemDTO> moveError = await fcService.MoveFlashCards(new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationFlashCard) }, folderId);
                    if (moveError == null || moveError.Count() > 0)
                    {
                        // The rollback deletes the new flashcard and its pages and clears any
                        // queued sync for their image ids. The sharing documents stay in place,
                        // and the item is reported as an error.
                        await DeleleteFlashCardList(moveError ?? new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationFlashCard) });
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // Child page documents are deleted before the parent flashcard document, after
                    // the copy.
                    await DeleteSharingDocumentList(listSharingDocumentToDownload, sharingDocumentService);
                    await sharingDocumentService.DeleteAsync(flashCardSharingDocument.Id);
                }
                // Holds only the rejected items.
                return listErrorSharedItemDTO;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Move shared Flashcard Folder zip in Folder
        /// </summary>
        /// <param name="flashcardFolderHomeItemDTO">The list of Flashcard Folder DTO shared item</param>
        /// <param name="folderId">The destination parent folder id</param>
        /// <param name="token">cancellation token</param>
        /// <returns>The list of error flashcard folder DTO shared items, null if errors</returns>
        public async Task<IEnumerable<SharedItemDTO>> MoveSharedFlashCardFolderZipInFolder(IEnumerable<SharedItemDTO> flashcardFolderHomeItemDTO, string folderId, CancellationToken token = default)
        {
            // Each input item is one zipped flashcard folder that can hold several flashcards,
            // each with its own pages.
            try
            {
                List<SharedItemDTO> listErrorSharedItemDTO = new List<SharedItemDTO>();
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var fcPageservice = _containerService.Resolve<IFlashCardPageService>();
                var fcFolderservice = _containerService.Resolve<IFlashCardFolderService>();
                var fcService = _containerService.Resolve<ISharedFlashCardsService>();
                
                //sharing document of zip folderflashcard is inside root folder
                await sharingDocumentService.SyncTableAsync(50, _delayQuickSynchro, token);

                // The sharing table was synced just above with the one-second delay field. The
                // folder check and every sharing document lookup below therefore read the table
                // after that sync.
                FlashCardFolder rootFolder = await fcFolderservice.GetByIdAsync(folderId);
                // A missing destination rejects all folder items, and nothing is created.
                if (rootFolder == null)
                {
                    listErrorSharedItemDTO.AddRange(flashcardFolderHomeItemDTO);
                    return listErrorSharedItemDTO;
                }

                foreach (SharedItemDTO item in flashcardFolderHomeItemDTO)
                {
                    SharingDocument flashCardZipFolderSharingDocument = await sharingDocumentService.GetByIdAsync(item.Id);
                    // Only documents of the zip flashcard folder type pass this check.
                    if (flashCardZipFolderSharingDocument == null || flashCardZipFolderSharingDocument.TableType != TableTypeDef.SharingZipFlashCardFolder)
                    {
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // As in the single zip flashcard move, the existence check uses BlobImageId,
                    // while the download uses the ZipId of the DTO.
                    if (!_fileAggregation.IsJsonZipExistsInImportFolder(flashCardZipFolderSharingDocument.BlobImageId))
                    {
                        // Requests the sender's read token for this folder zip; its UrlToken
                        // authorises the download below.
                        var blobToken = await _containerService.Resolve<IBlobSharingZipTokenService>().GetBlobSharingZipReadContainerTokenAsync(item.SharingItemZipDTO.ZipId, item.SharingItemZipDTO.FromContactId, item.SharingItemZipDTO.TableType);
                        CloudErrorType blobError = await _fileAggregation.DownloadJsonZipFileToDocument(item.SharingItemZipDTO, blobToken.Item.UrlToken, token);
                        // A failed download rejects the whole folder before the sub-folder is
                        // created.
                        if (blobError != CloudErrorType.Ok)
                        {
                            listErrorSharedItemDTO.Add(item);
                            continue;
                        }
                    }
                    // The folder JSON lists its flashcards in listFlashCard. Each entry has its
                    // own ListPage, which the inner loop below turns into pages.
                    JsonSharingZipFlashCardFolder jsonSharingFolder = _fileAggregation.GetFlashCardZipJsonSharingZipFlashCardFolder(item.SharingItemZipDTO.ZipId, token);
                    
                    // Turns false if any image listed on the item is missing locally. One missing
                    // id is enough to trigger the download of the full list.
                    bool allImagesExist = true;
                    foreach (var imageId in item.ListBlobImageId)
                    {
                        if (!_fileAggregation.IsFileExistsInDocument(imageId, BlobImageType.FlashCardPage))
                        {
                            allImagesExist = false;
                        }
                    }
                    if (!allImagesExist)
                    {
                        // A failed page download rejects the folder before anything is written
                        // locally.
                        if (!await _blobFileSynchronisationService.DownloadBlobFileForSharedZipPagesAsync(item.SharingItemZipDTO, item.SharingItemZipDTO.FromContactId, item.ListBlobImageId, token))
                        {
                            listErrorSharedItemDTO.Add(item);
                            continue;
                        }
                    }

                    // The sub-folder gets a fresh GUID and sits under folderId. Its title and
                    // color come from the sharing document's JsonItem, not from the zip JSON.
                    FlashCardFolder subflashCardfolder = FlashCardFolderFromSharingFlashCardFolderInParentFolder(flashCardZipFolderSharingDocument, folderId);
                    // The sub-folder is saved before any flashcard, so the moves below have an
                    // existing target folder.
                    await fcFolderservice.AddAsync(subflashCardfolder);

                    // Each flashcard in the zip is rebuilt with new ids and moved into the new
                    // sub-folder.
                    foreach (var jsonFlashCardSharing in jsonSharingFolder.listFlashCard)
                    {
                        FlashCard destinationFlashCard = FlashCardFromJsonFlashCardSharing(jsonFlashCardSharing);
                        IEnumerable<FlashCardPage> flashCardPages = ListFlashCardPageInFlashCardFromListJsonFlashCardPageSharing(jsonFlashCardSharing.ListPage, destinationFlashCard.Id);

                        foreach (var page in flashCardPages)
                        {
                            // Each page image is copied to a new GUID, and the image under the old
                            // id is removed.
                            string newImageId = Guid.NewGuid().ToString();
                            _fileAggregation.CopyImageFromDocumentToDocumentAndDeleteOldImage(page.BlobImageId, newImageId, BlobImageType.FlashCardPage);

                            // Queues a Create sync for the copied image. The rollback helper
                            // removes this entry by the same image id.
                            await _containerService.Resolve<IFileSyncOperationService>().AddAsync(newImageId, CloudOperationType.Create, BlobImageType.FlashCardPage, 100);

                            // The page must carry the new image id before it is saved.
                            page.BlobImageId = newImageId;
                            await fcPageservice.AddAsync(page);
                        }

                        // The flashcard is saved after all of its pages.
                        await flashCardService.AddAsync(destinationFlashCard);
                        // The target here is the new sub-folder, not folderId.
                        IEnumerable<HomeItemDTO> moveError = await fcService.MoveFlashCards(new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationFlashCard) }, subflashCardfolder.Id);
                        // A failed flashcard is rolled back, but the folder item is not added to
                        // the error list. The folder therefore counts as moved, without that
                        // flashcard.
                        if (moveError == null || moveError.Count() > 0)
                        {
                            await DeleleteFlashCardList(moveError ?? new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationFlashCard) });
                        }
                    }
                    // Once all the flashcards have been handled, the folder's sharing document is
                    // deleted and its zip folder cleared. This happens whether or not every inner
                    // move succeeded.
                    await sharingDocumentService.DeleteAsync(flashCardZipFolderSharingDocument.Id);
                    _fileAggregation.CleanShareZipFolder(flashCardZipFolderSharingDocument.BlobImageId);
                }
                return listErrorSharedItemDTO;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Move shared Flashcard Folder in Folder
        /// </summary>
        /// <param name="flashcardFolderHomeItemDTO">The list of Flashcard Folder DTO shared item</param>
        /// <param name="folderId">The destination parent folder id</param>
        /// <param name="token">cancellation token</param>
        /// <returns>The list of error flashcard folder DTO shared items, null if errors</returns>
        public async Task<IEnumerable<SharedItemDTO>> MoveSharedFlashCardFolderInFolder(IEnumerable<SharedItemDTO> flashcardFolderHomeItemDTO, string folderId, CancellationToken token = default)
        {
            // Plain folder form: the folder, its flashcards and their pages are separate sharing
            // documents linked by parent id.
            try
            {
                List<SharedItemDTO> listErrorSharedItemDTO = new List<SharedItemDTO>();
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var fcPageservice = _containerService.Resolve<IFlashCardPageService>();
                var fcFolderService = _containerService.Resolve<IFlashCardFolderService>();
                var fcService = _containerService.Resolve<ISharedFlashCardsService>();

                //sharing document of folderflashcard is inside root folder
                await sharingDocumentService.SyncTableAsync(50, _delayQuickSynchro, token);

                // The sharing table was synced just above, so the folder check and the folder
                // document lookups below see the synced rows.
                FlashCardFolder rootFolder = await fcFolderService.GetByIdAsync(folderId);
                if (rootFolder == null)
                {
                    listErrorSharedItemDTO.AddRange(flashcardFolderHomeItemDTO);
                    return listErrorSharedItemDTO;
                }

                foreach (SharedItemDTO item in flashcardFolderHomeItemDTO)
                {
                    SharingDocument flashCardFolderSharingDocument = await sharingDocumentService.GetByIdAsync(item.Id);
                    // Only plain flashcard folder documents pass this check.
                    if (flashCardFolderSharingDocument == null || flashCardFolderSharingDocument.TableType != TableTypeDef.FlashCardFolder)
                    {
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // Parsing the folder document here means a malformed JsonItem throws before
                    // the sub-folder is created, and the call then returns null.
                    JsonSharingFlashCardFolder jsonFolderSharing = JsonFlashCardFolderFromSharingFlashCardFolderDocument(flashCardFolderSharingDocument);

                    // Each parsed flashcard records its own document id in SharingDocumentId. The
                    // loop below uses that id to find the flashcard's page documents.
                    IEnumerable<JsonSharingFlashCard> listJsonFlashCardSharing = ListJsonFlashCardFromSharingFlashCardFolder(flashCardFolderSharingDocument.Id, sharingDocumentService);

                    // Creates a new sub-folder under folderId with a fresh GUID, the title and
                    // color from the folder document, and no deleted date.
                    FlashCardFolder subflashCardfolder = FlashCardFolderFromSharingFlashCardFolderInParentFolder(flashCardFolderSharingDocument, folderId);
                    await fcFolderService.AddAsync(subflashCardfolder);

                    // Each shared flashcard is rebuilt and moved into the sub-folder. Failures
                    // inside this loop are not reported to the caller.
                    foreach (var jsonFlashCardSharing in listJsonFlashCardSharing)
                    {
                        // Page JSON for this flashcard only, found through the SharingDocumentId
                        // set when the flashcards were listed.
                        IEnumerable<JsonSharingFlashCardPage> listJsonFlashCardPageSharing = ListJsonFlashCardPageFromParentSharingFlashCard(jsonFlashCardSharing.SharingDocumentId, sharingDocumentService);
                        IEnumerable<string>  listImageFlashCard = listJsonFlashCardPageSharing.Select(p => p.BlobImageId);

                        List<string> flashcardImageList = new List<string>();
                        foreach ( string imageId in listImageFlashCard )
                        {
                            if (!_fileAggregation.IsFileExistsInDocument(imageId, BlobImageType.FlashCardPage))
                            {
                                flashcardImageList.Add(imageId);
                            }
                        }

                        // This flashcard's page documents, whose images are fetched if there are
                        // any.
                        IEnumerable<SharingDocument> listSharingDocumentToDownload = sharingDocumentService.ListNotOrderedByParentId(jsonFlashCardSharing.SharingDocumentId, TableTypeDef.FlashCardPage);
                        if (listSharingDocumentToDownload?.Count() > 0)
                        {
                            await _blobFileSynchronisationService.DownloadBlobFileForSharedItemsAsync(listSharingDocumentToDownload, false, token);
                        }

                        // The new flashcard gets a fresh GUID. Its pages below point to it and
                        // keep the shared image ids.
                        FlashCard destinationFlashCard = FlashCardFromJsonFlashCardSharing(jsonFlashCardSharing);
                        IEnumerable<FlashCardPage> flashCardPages = ListFlashCardPageInFlashCardFromListJsonFlashCardPageSharing(listJsonFlashCardPageSharing, destinationFlashCard.Id);

                        // The pages are saved before their flashcard.
                        foreach (var page in flashCardPages)
                        {
                            await fcPageservice.AddAsync(page);
                        }

                        await flashCardService.AddAsync(destinationFlashCard);

                        // Moves the new flashcard into the new sub-folder. A null or non-empty
                        // result counts as a failure.
                        IEnumerable<HomeItemDTO> moveError = await fcService.MoveFlashCards(new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationFlashCard) }, subflashCardfolder.Id);
                        if (moveError == null || moveError.Count() > 0)
                        {
                            // Rolls back the new flashcard, its pages and their queued syncs. The
                            // folder item still counts as moved.
                            await DeleleteFlashCardList(moveError ?? new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationFlashCard) });
                        }

                        // delete sharing documents
                        IEnumerable<SharingDocument> listFlashCardSharingDocument = sharingDocumentService.ListOrderedByParentId(flashCardFolderSharingDocument.Id, TableTypeDef.FlashCard);
                        // Gathers the page documents under every flashcard document of the folder,
                        // using the ordered listing by parent id.
                        List<SharingDocument> listSharingDocumentPageToDelete = new List<SharingDocument>();
                        foreach (SharingDocument flashCardSharingDoc in listFlashCardSharingDocument)
                        {
                            var sharedCardPageList = sharingDocumentService.ListOrderedByParentId(flashCardSharingDoc.Id, TableTypeDef.FlashCardPage);
                            // A null or empty page listing adds nothing.
                            if (sharedCardPageList?.Count() > 0)
                            {
                                listSharingDocumentPageToDelete.AddRange(sharedCardPageList);
                            }
                        }
                        // Page documents are deleted before the flashcard documents they belong
                        // to.
                        await DeleteSharingDocumentList(listSharingDocumentPageToDelete, sharingDocumentService);
                        await DeleteSharingDocumentList(listFlashCardSharingDocument, sharingDocumentService);
                    }
                    // The folder's own sharing document is deleted last, after the flashcard loop.
                    await sharingDocumentService.DeleteAsync(flashCardFolderSharingDocument.Id);
                }
                return listErrorSharedItemDTO;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Move shared Notes Zip in Folder
        /// </summary>
        /// <param name="listNoteSharedItemDTO">The list of Note DTO shared items</param>
        /// <param name="folderId">The destination parent folder id</param>
        /// <param name="token">cancellation token</param>
        /// <returns>The list of error note DTO shared items, null if errors</returns>
        public async Task<IEnumerable<SharedItemDTO>> MoveSharedNotesZipInFolder(IEnumerable<SharedItemDTO> listNoteSharedItemDTO, string folderId, CancellationToken token = default)
        {
            // Each input item is one zipped note. Rejected items are returned, and any exception
            // returns null.
            try
            {
                List<SharedItemDTO> listErrorSharedItemDTO = new List<SharedItemDTO>();
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
                var noteService = _containerService.Resolve<INoteService>();
                var notePageService = _containerService.Resolve<INotePageService>();
                var noteFolderService = _containerService.Resolve<INoteFolderService>();
                var noteService_ = _containerService.Resolve<ISharedNotesService>();

                // The destination must be an existing note folder, or the whole input is returned
                // as errors.
                NoteFolder noteFolder = await noteFolderService.GetByIdAsync(folderId);
                if (noteFolder == null)
                {
                    listErrorSharedItemDTO.AddRange(listNoteSharedItemDTO);
                    return listErrorSharedItemDTO;
                }

                foreach (SharedItemDTO item in listNoteSharedItemDTO)
                {
                    SharingDocument noteSharingDocument = await sharingDocumentService.GetByIdAsync(item.Id);
                    // Only documents of the zip note type pass this check.
                    if (noteSharingDocument == null || noteSharingDocument.TableType != TableTypeDef.SharingZipNote)
                    {
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // The JSON zip is downloaded only if the import folder lacks it. The check
                    // uses BlobImageId, and the download uses the DTO's ZipId.
                    if (!_fileAggregation.IsJsonZipExistsInImportFolder(noteSharingDocument.BlobImageId))
                    {
                        // Requests a read token for the sender's note zip.
                        var blobToken = await _containerService.Resolve<IBlobSharingZipTokenService>().GetBlobSharingZipReadContainerTokenAsync(item.SharingItemZipDTO.ZipId, item.SharingItemZipDTO.FromContactId, item.SharingItemZipDTO.TableType);
                        CloudErrorType blobError = await _fileAggregation.DownloadJsonZipFileToDocument(item.SharingItemZipDTO, blobToken.Item.UrlToken, token);
                        // A failed download rejects the note before any record is written.
                        if (blobError != CloudErrorType.Ok)
                        {
                            listErrorSharedItemDTO.Add(item);
                            continue;
                        }
                    }
                    // Reads the note fields and its listPage entries from the zip JSON.
                    JsonSharingZipNote jsonNoteSharing = _fileAggregation.GetNoteZipJsonSharingZipNote(item.SharingItemZipDTO.ZipId, token);

                    // The images are checked with the FlashCardPage image type, the same type used
                    // when they are copied below.
                    bool allImagesExist = true;
                    foreach (var imageId in item.ListBlobImageId)
                    {
                        if (!_fileAggregation.IsFileExistsInDocument(imageId, BlobImageType.FlashCardPage))
                        {
                            allImagesExist = false;
                        }
                    }
                    if (!allImagesExist)
                    {
                        // One call downloads all the listed images. A false result rejects the
                        // note.
                        if (!await _blobFileSynchronisationService.DownloadBlobFileForSharedZipPagesAsync(item.SharingItemZipDTO, item.SharingItemZipDTO.FromContactId, item.ListBlobImageId, token))
                        {
                            listErrorSharedItemDTO.Add(item);
                            continue;
                        }
                    }

                    // The new note gets a fresh GUID, a UTC creation time, revision 0, and the
                    // title, color and page count from the zip JSON.
                    Note destinationNote = CreateNoteFromSharingNote(jsonNoteSharing);
                    // The pages are built with new ids and linked to the new note's id.
                    IEnumerable<NotePage> destinationNotePage = CreateNotePagesInNoteFromSharingNote(jsonNoteSharing.listPage, destinationNote.Id);

                    foreach (var page in destinationNotePage)
                    {
                        // Each page image is copied to a new GUID, and the image under the old id
                        // is removed.
                        string imageIdEdited = Guid.NewGuid().ToString();
                        _fileAggregation.CopyImageFromDocumentToDocumentAndDeleteOldImage(page.BlobImageId, imageIdEdited, BlobImageType.FlashCardPage);

                        // Queues a Create sync for the copied image. DeleteNoteList removes it by
                        // the same id on rollback.
                        await _containerService.Resolve<IFileSyncOperationService>().AddAsync(imageIdEdited, CloudOperationType.Create, BlobImageType.FlashCardPage, 100);

                        // The page must point at the copied image before it is saved.
                        page.BlobImageId = imageIdEdited;
                        await notePageService.AddAsync(page);
                    }

                    // The note is saved after all of its pages.
                    await noteService.AddAsync(destinationNote);

                    // noteFolder.Id equals folderId, because the folder was fetched by that id
                    // above.
                    IEnumerable<HomeItemDTO> moveError = await noteService_.MoveNotes(new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationNote) }, noteFolder.Id);
                    if (moveError == null || moveError.Count() > 0)
                    {
                        // On a null or non-empty result, the note, its pages and their queued
                        // syncs are deleted, and the item is reported as an error.
                        await DeleteNoteList(moveError ?? new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationNote) });
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // The sharing record and zip folder are cleared once the move succeeded.
                    await sharingDocumentService.DeleteAsync(noteSharingDocument.Id);
                    _fileAggregation.CleanShareZipFolder(noteSharingDocument.BlobImageId);
                }
                return listErrorSharedItemDTO;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Move shared Note in Folder
        /// </summary>
        /// <param name="listNoteSharedItemDTO">The list of Note DTO shared items</param>
        /// <param name="folderId">The destination parent folder id</param>
        /// <param name="token">cancellation token</param>
        /// <returns>The list of error note DTO shared items, null if errors</returns>
        public async Task<IEnumerable<SharedItemDTO>> MoveSharedNotesInFolder(IEnumerable<SharedItemDTO> listNoteSharedItemDTO, string folderId, CancellationToken token = default)
        {
            // Plain note form: the note and its pages are separate sharing documents. Rejected
            // items are returned, and any exception returns null.
            try
            {
                List<SharedItemDTO> listErrorSharedItemDTO = new List<SharedItemDTO>();
                var service = _containerService.Resolve<ISharingDocumentService>();
                var noteService = _containerService.Resolve<INoteService>();
                var notepageService = _containerService.Resolve<INotePageService>();
                var noteFolderService = _containerService.Resolve<INoteFolderService>();
                var noteService_ = _containerService.Resolve<ISharedNotesService>();

                // The destination must be an existing note folder.
                NoteFolder noteFolder = await noteFolderService.GetByIdAsync(folderId);
                if (noteFolder == null)
                {
                    listErrorSharedItemDTO.AddRange(listNoteSharedItemDTO);
                    return listErrorSharedItemDTO;
                }

                foreach (SharedItemDTO item in listNoteSharedItemDTO)
                {
                    SharingDocument noteSharingDocument = await service.GetByIdAsync(item.Id);
                    // Only plain note documents pass this check.
                    if (noteSharingDocument == null || noteSharingDocument.TableType != TableTypeDef.Note)
                    {
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }
                    // Parses the note document before anything is written, so a malformed JsonItem
                    // ends the call with null early. CreateNoteFromSharingNote below parses the
                    // same JsonItem again.
                    JsonSharingNote jsonNoteSharing = JsonNoteFromSharingNoteDocument(noteSharingDocument);
                    // Builds the page JSON from the NotePage child documents. Each page carries
                    // the BlobImageId of its own document.
                    IEnumerable<JsonSharingNotePage> listJsonNotePageSharing = ListJsonNotePageFromParentSharingNote(noteSharingDocument.Id, service);

                    // The new note gets a fresh GUID. Its fields come from the note document's
                    // JSON.
                    Note destinationNote = CreateNoteFromSharingNote(noteSharingDocument);
                    // The pages get new ids, point to the new note and keep the shared image ids.
                    IEnumerable<NotePage> listNotePages = CreateNotePagesInNoteFromSharingNote(listJsonNotePageSharing, destinationNote.Id);

                    // The note's page documents. They drive the image download and are deleted
                    // after a successful move.
                    IEnumerable<SharingDocument> listSharingDocumentToDownload = service.ListNotOrderedByParentId(noteSharingDocument.Id, TableTypeDef.NotePage);
                    // A null or empty list skips the download, because the null-conditional Count
                    // is then not greater than zero.
                    if (listSharingDocumentToDownload?.Count() > 0)
                    {
                        await _blobFileSynchronisationService.DownloadBlobFileForSharedItemsAsync(listSharingDocumentToDownload, false, token);
                    }

                    // The pages are saved before their note.
                    foreach (var page in listNotePages)
                    {
                        await notepageService.AddAsync(page);
                    }
                    await noteService.AddAsync(destinationNote);

                    // Moves the new note into the destination folder. A null or non-empty result
                    // counts as a failure.
                    IEnumerable<HomeItemDTO> moveError = await noteService_.MoveNotes(new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationNote) }, noteFolder.Id);
                    if (moveError == null || moveError.Count() > 0)
                    {
                        // The rollback deletes the new note, its pages and any queued syncs for
                        // their image ids, and the item is reported as an error.
                        await DeleteNoteList(moveError ?? new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationNote) });
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // Only after a successful move are the page documents deleted, followed by the
                    // note document.
                    await DeleteSharingDocumentList(listSharingDocumentToDownload, service);
                    await service.DeleteAsync(noteSharingDocument.Id);
                }
                return listErrorSharedItemDTO;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Move shared Cards Zip in Folder
        /// </summary>
        /// <param name="listCardsHomeItemDTO">The list of Card DTO shared items</param>
        /// <param name="folderId">The destination parent folder id</param>
        /// <param name="token">cancellation token</param>
        /// <returns>The list of error card DTO shared items, null if errors</returns>
        public async Task<IEnumerable<SharedItemDTO>> MoveSharedCardsZipInFolder(IEnumerable<SharedItemDTO> listCardsHomeItemDTO, string folderId, CancellationToken token = default)
        {
            // Each input item is one zipped card. Rejected items are returned, and any exception
            // returns null.
            try
            {
                List<SharedItemDTO> listErrorSharedItemDTO = new List<SharedItemDTO>();
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
                var cardService = _containerService.Resolve<ICardService>();
                var cardPageService = _containerService.Resolve<ICardPageService>();
                var cardFolderService = _containerService.Resolve<ICardFolderService>();
                var cardService_ = _containerService.Resolve<ISharedCardsService>();

                // The destination must be an existing card folder, or every item is returned as an
                // error.
                CardFolder cardFolder = await cardFolderService.GetByIdAsync(folderId);
                if (cardFolder == null)
                {
                    listErrorSharedItemDTO.AddRange(listCardsHomeItemDTO);
                    return listErrorSharedItemDTO;
                }

                foreach (SharedItemDTO item in listCardsHomeItemDTO)
                {
                    SharingDocument cardSharingDocument = await sharingDocumentService.GetByIdAsync(item.Id);
                    // Only documents of the zip card type pass this check.
                    if (cardSharingDocument == null || cardSharingDocument.TableType != TableTypeDef.SharingZipCard)
                    {
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }
                    // The zip is downloaded only if the import folder does not already hold it.
                    if (!_fileAggregation.IsJsonZipExistsInImportFolder(cardSharingDocument.BlobImageId))
                    {
                        // Requests the sender's read token for this card zip. Its UrlToken
                        // authorises the download.
                        var blobToken = await _containerService.Resolve<IBlobSharingZipTokenService>().GetBlobSharingZipReadContainerTokenAsync(item.SharingItemZipDTO.ZipId, item.SharingItemZipDTO.FromContactId, item.SharingItemZipDTO.TableType);
                        CloudErrorType blobError = await _fileAggregation.DownloadJsonZipFileToDocument(item.SharingItemZipDTO, blobToken.Item.UrlToken, token);
                        // A failed download rejects the card before any record exists.
                        if (blobError != CloudErrorType.Ok)
                        {
                            listErrorSharedItemDTO.Add(item);
                            continue;
                        }
                    }
                    // Reads the card fields and its listPage entries from the zip JSON.
                    JsonSharingZipCard jsonCardSharing = _fileAggregation.GetCardZipJsonSharingZipCard(item.SharingItemZipDTO.ZipId, token);

                    // Turns false if any image listed on the item is missing locally. The images
                    // are checked with the FlashCardPage type.
                    bool allImagesExist = true;
                    foreach (var imageId in item.ListBlobImageId)
                    {
                        if (!_fileAggregation.IsFileExistsInDocument(imageId, BlobImageType.FlashCardPage))
                        {
                            allImagesExist = false;
                        }
                    }
                    if (!allImagesExist)
                    {
                        // Downloads all the listed images for the zip. A false result rejects the
                        // card.
                        if (!await _blobFileSynchronisationService.DownloadBlobFileForSharedZipPagesAsync(item.SharingItemZipDTO, item.SharingItemZipDTO.FromContactId, item.ListBlobImageId, token))
                        {
                            listErrorSharedItemDTO.Add(item);
                            continue;
                        }
                    }

                    // The new card gets a fresh GUID, a UTC creation time, revision 0, and the
                    // title, color and page count from the zip.
                    Card destinationCard = CreateCardFromSharingCard(jsonCardSharing);
                    IEnumerable<CardPage> cardPages = ListCardPagesInCardFromSharingCard(jsonCardSharing.listPage, destinationCard.Id);

                    foreach (var page in cardPages)
                    {
                        // Each page image is copied under a new GUID, and the image under the old
                        // id is removed.
                        string imageIdCardImage = Guid.NewGuid().ToString();
                        _fileAggregation.CopyImageFromDocumentToDocumentAndDeleteOldImage(page.BlobImageId, imageIdCardImage, BlobImageType.FlashCardPage);

                        // Queues a Create sync for the copied image. DeleteCardList removes it by
                        // the same id if the move fails.
                        await _containerService.Resolve<IFileSyncOperationService>().AddAsync(imageIdCardImage, CloudOperationType.Create, BlobImageType.FlashCardPage, 100);

                        // The page must reference the copied image before it is saved.
                        page.BlobImageId = imageIdCardImage;
                        await cardPageService.AddAsync(page);
                    }
                    // The card is saved after all of its pages.
                    await cardService.AddAsync(destinationCard);

                    // Moves the new card into the destination card folder.
                    IEnumerable<HomeItemDTO> moveError = await cardService_.MoveCards(new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationCard) }, cardFolder.Id);
                    if (moveError == null || moveError.Count() > 0)
                    {
                        // Rolls back the returned items, or the new card when the result is null,
                        // and reports the item as an error.
                        await DeleteCardList(moveError ?? new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationCard) });
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // The sharing record and zip folder are cleared once the move succeeded.
                    await sharingDocumentService.DeleteAsync(cardSharingDocument.Id);
                    _fileAggregation.CleanShareZipFolder(cardSharingDocument.BlobImageId);
                }
                return listErrorSharedItemDTO;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Move shared Cards in Folder
        /// </summary>
        /// <param name="listCardsHomeItemDTO">The list of Card DTO shared items</param>
        /// <param name="folderId">The destination parent folder id</param>
        /// <param name="token">cancellation token</param>
        /// <returns>The list of error card DTO shared items, null if errors</returns>
        public async Task<IEnumerable<SharedItemDTO>> MoveSharedCardsInFolder(IEnumerable<SharedItemDTO> listCardsHomeItemDTO, string folderId, CancellationToken token = default)
        {
            // Plain card form: the card and its pages are separate sharing documents. Rejected
            // items are returned, and any exception returns null.
            try
            {
                List<SharedItemDTO> listErrorSharedItemDTO = new List<SharedItemDTO>();
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
                var cardService = _containerService.Resolve<ICardService>();
                var cardPageService = _containerService.Resolve<ICardPageService>();
                var cardFolderService = _containerService.Resolve<ICardFolderService>();
                var cardService_ = _containerService.Resolve<ISharedCardsService>();

                // The destination must be an existing card folder.
                CardFolder cardFolder = await cardFolderService.GetByIdAsync(folderId);
                if (cardFolder == null)
                {
                    listErrorSharedItemDTO.AddRange(listCardsHomeItemDTO);
                    return listErrorSharedItemDTO;
                }

                foreach (SharedItemDTO item in listCardsHomeItemDTO)
                {
                    SharingDocument cardSharingDocument = await sharingDocumentService.GetByIdAsync(item.Id);
                    // Only plain card documents pass this check.
                    if (cardSharingDocument == null || cardSharingDocument.TableType != TableTypeDef.Card)
                    {
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // Deserialises the card document before anything is written, so a malformed
                    // JsonItem throws here and the call returns null.
                    JsonCardFromSharingCardDocument(cardSharingDocument);
                    // Builds the page JSON from the CardPage child documents. Each page carries
                    // the BlobImageId of its own document.
                    IEnumerable<JsonSharingCardPage> listJsonCardPageSharing = ListJsonCardPageFromParentSharingCard(cardSharingDocument.Id, sharingDocumentService);

                    // The new card gets a fresh GUID. Its fields come from the card document's
                    // JSON.
                    Card destinationCard = CreateCardFromSharingCard(cardSharingDocument);
                    // The pages get new ids, point to the new card and keep the shared image ids.
                    IEnumerable<CardPage> listCardPages = ListCardPagesInCardFromSharingCard(listJsonCardPageSharing, destinationCard.Id);

                    IEnumerable<string> listImageCard = listCardPages.Select(p => p.BlobImageId);
                    List<string> listImageCardNotExists = new List<string>();
                    foreach (string imageId in listImageCard)
                    {
                        if (!_fileAggregation.IsFileExistsInDocument(imageId, BlobImageType.FlashCardPage))
                        {
                            listImageCardNotExists.Add(imageId);
                        }
                    }

                    // The card's page documents. They are used for the image download and for the
                    // deletion after a successful move.
                    IEnumerable<SharingDocument> listSharingDocumentToDownload = sharingDocumentService.ListNotOrderedByParentId(cardSharingDocument.Id, TableTypeDef.CardPage);
                    // A null or empty list skips the download.
                    if (listSharingDocumentToDownload?.Count() > 0)
                    {
                        await _blobFileSynchronisationService.DownloadBlobFileForSharedItemsAsync(listSharingDocumentToDownload, false, token);
                    }

                    // The pages are saved before their card.
                    foreach (var page in listCardPages)
                    {
                        await cardPageService.AddAsync(page);
                    }
                    await cardService.AddAsync(destinationCard);

                    // Moves the new card into the destination card folder. A null or non-empty
                    // result counts as a failure.
                    IEnumerable<HomeItemDTO> moveError = await cardService_.MoveCards(new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationCard) }, cardFolder.Id);
                    if (moveError == null || moveError.Count() > 0)
                    {
                        // The rollback deletes the new card, its pages and any queued syncs for
                        // their images, and the item is reported as an error.
                        await DeleteCardList(moveError ?? new List<HomeItemDTO> { _mapperAggregation.Mapper(destinationCard) });
                        listErrorSharedItemDTO.Add(item);
                        continue;
                    }

                    // After a successful move, the page documents are deleted first and the card
                    // document second.
                    await DeleteSharingDocumentList(listSharingDocumentToDownload, sharingDocumentService);
                    await sharingDocumentService.DeleteAsync(cardSharingDocument.Id);
                }
                return listErrorSharedItemDTO;
            }
            catch
            {
                return null;
            }
        }

        #region JsonSharingItemFromSharingDocument

        /// <summary>
        /// Note documents store their JSON as an array, and only the first element is used. An
        /// empty array makes First throw, and a null result from deserialising makes it throw as
        /// well.
        /// </summary>
        private JsonSharingNote JsonNoteFromSharingNoteDocument(SharingDocument noteSharingDocument)
        {
            return JsonConvert.DeserializeObject<JsonSharingNote[]>(noteSharingDocument.JsonItem).First();
        }

        /// <summary>
        /// A page document's JsonItem is read as an array, and its first element is used.
        /// </summary>
        private JsonSharingNotePage JsonNotePageFromSharingNotePageDocument(SharingDocument noteSharingDocument)
        {
            return JsonConvert.DeserializeObject<JsonSharingNotePage[]>(noteSharingDocument.JsonItem).First();
        }

        /// <summary>
        /// Builds the page JSON list for one note. Each NotePage document under parentId is parsed,
        /// then given its document's BlobImageId, which replaces any image id inside the JSON.
        /// </summary>
        private IEnumerable<JsonSharingNotePage> ListJsonNotePageFromParentSharingNote(string parentId, ISharingDocumentService sharingDocumentService)
        {
            var list = new List<JsonSharingNotePage>();

            IEnumerable<SharingDocument> listNotePageSharingDocument = sharingDocumentService.ListNotOrderedByParentId(parentId, TableTypeDef.NotePage);

            // A null or empty listing returns an empty list, so the caller builds no pages.
            if (listNotePageSharingDocument != null && listNotePageSharingDocument.Count() > 0)
            {
                foreach (SharingDocument noteSharing in listNotePageSharingDocument)
                {
                    JsonSharingNotePage notePage = JsonNotePageFromSharingNotePageDocument(noteSharing);
                    if (notePage != null)
                    {
                        // The document's BlobImageId is the image id that the page records and the
                        // downloads use.
                        notePage.BlobImageId = noteSharing.BlobImageId;
                        list.Add(notePage);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The fully qualified name fixes which JsonSharingCard type the array holds. Only the
        /// first element of the array is returned.
        /// </summary>
        private main_shared.Domain.Models.JsonSharingCard JsonCardFromSharingCardDocument(SharingDocument cardSharingDocument)
        {
            return JsonConvert.DeserializeObject<main_shared.Domain.Models.JsonSharingCard[]>(cardSharingDocument.JsonItem).First();
        }

        /// <summary>
        /// A card page document's JsonItem is read as an array, and its first element is used.
        /// </summary>
        private JsonSharingCardPage JsonCardPageFromSharingCardPageDocument(SharingDocument cardSharingDocument)
        {
            return JsonConvert.DeserializeObject<JsonSharingCardPage[]>(cardSharingDocument.JsonItem).First();
        }

        /// <summary>
        /// Builds the page JSON for one card from its CardPage child documents. Each page takes its
        /// document's BlobImageId.
        /// </summary>
        private IEnumerable<JsonSharingCardPage> ListJsonCardPageFromParentSharingCard(string parentId, ISharingDocumentService sharingDocumentService)
        {
            List<JsonSharingCardPage> list = new List<JsonSharingCardPage>();

            IEnumerable<SharingDocument> listCardPageSharingDocument = sharingDocumentService.ListNotOrderedByParentId(parentId, TableTypeDef.CardPage);

            // A null or empty listing yields an empty list.
            if (listCardPageSharingDocument != null && listCardPageSharingDocument.Count() > 0)
            {
                foreach (SharingDocument cardSharing in listCardPageSharingDocument)
                {
                    JsonSharingCardPage cardPage = JsonCardPageFromSharingCardPageDocument(cardSharing);
                    if (cardPage != null)
                    {
                        cardPage.BlobImageId = cardSharing.BlobImageId;
                        list.Add(cardPage);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// A flashcard folder document holds its JSON as an array, and only the first element is
        /// used.
        /// </summary>
        private JsonSharingFlashCardFolder JsonFlashCardFolderFromSharingFlashCardFolderDocument(SharingDocument flashCardFolderSharingDocument)
        {
            return JsonConvert.DeserializeObject<JsonSharingFlashCardFolder[]>(flashCardFolderSharingDocument.JsonItem).First();
        }

        /// <summary>
        /// Flashcard documents are parsed differently. The first and last character of JsonItem are
        /// cut off, and the rest is read as one object, so "[{...}]" becomes "{...}". A JsonItem
        /// shorter than two characters makes Substring throw.
        /// </summary>
        private JsonSharingFlashCard JsonFlashCardFromSharingFlashCardDocument(SharingDocument flashCardSharingDocument)
        {
            return JsonConvert.DeserializeObject<JsonSharingFlashCard>(flashCardSharingDocument.JsonItem.Substring(1, flashCardSharingDocument.JsonItem.Length - 2));
        }

        /// <summary>
        /// Public, unlike the other parsers, but it uses the same trimming: the outer characters
        /// are dropped and the rest is read as one page object.
        /// </summary>
        public JsonSharingFlashCardPage JsonFlashCardPageFromSharingFlashCardPageDocument(SharingDocument flashCardPageSharingDocument)
        {
            return JsonConvert.DeserializeObject<JsonSharingFlashCardPage>(flashCardPageSharingDocument.JsonItem.Substring(1, flashCardPageSharingDocument.JsonItem.Length - 2));
        }

        /// <summary>
        /// Lists the flashcards under a folder document. Each parsed flashcard stores its own
        /// document id in SharingDocumentId, which the folder move uses to find that flashcard's
        /// pages.
        /// </summary>
        private IEnumerable<JsonSharingFlashCard> ListJsonFlashCardFromSharingFlashCardFolder(string parentId, ISharingDocumentService sharingDocumentService)
        {
            List<JsonSharingFlashCard> list = new List<JsonSharingFlashCard>();

            IEnumerable<SharingDocument> listFlashcardSharingDocument = sharingDocumentService.ListNotOrderedByParentId(parentId, TableTypeDef.FlashCard);

            if (listFlashcardSharingDocument != null && listFlashcardSharingDocument.Count() > 0)
            {
                foreach (SharingDocument card in listFlashcardSharingDocument)
                {
                    JsonSharingFlashCard flashCard = JsonFlashCardFromSharingFlashCardDocument(card);
                    if (flashCard != null)
                    {
                        // Without this id, the folder move could not find the page documents of
                        // each flashcard.
                        flashCard.SharingDocumentId = card.Id;
                        list.Add(flashCard);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Builds the page JSON for one flashcard from its FlashCardPage child documents. Pages
        /// whose JSON parses to null are left out.
        /// </summary>
        private IEnumerable<JsonSharingFlashCardPage> ListJsonFlashCardPageFromParentSharingFlashCard(string parentId, ISharingDocumentService sharingDocumentService)
        {
            List<JsonSharingFlashCardPage> list = new List<JsonSharingFlashCardPage>();

            IEnumerable<SharingDocument> listFlashcardSharingDocument = sharingDocumentService.ListNotOrderedByParentId(parentId, TableTypeDef.FlashCardPage);

            if (listFlashcardSharingDocument != null && listFlashcardSharingDocument.Count() > 0)
            {
                foreach (SharingDocument flashcardSharing in listFlashcardSharingDocument)
                {
                    JsonSharingFlashCardPage card = JsonFlashCardPageFromSharingFlashCardPageDocument(flashcardSharing);
                    if (card != null)
                    {
                        // The document's BlobImageId replaces any image id in the JSON, so later
                        // downloads and copies use the stored id.
                        card.BlobImageId = flashcardSharing.BlobImageId;
                        list.Add(card);
                    }
                }
            }
            return list;
        }
        #endregion

        #region Objects Shared From JsonSharingObject

        /// <summary>
        /// Creates the note from sharing note.
        /// </summary>
        /// <param name="sharingNote">The sharing note.</param>
        /// <returns>Note.</returns>
        private Note CreateNoteFromSharingNote(JsonSharingZipNote sharingNote)
        {
            // Fresh GUID, so the imported note never reuses the sender's id. The creation time is
            // now in UTC, and the revision starts again at 0.
            string noteNewId = Guid.NewGuid().ToString();
            return new Note
            {
                Id = noteNewId,
                Title = sharingNote.Title,
                CreationDate = DateTimeOffset.UtcNow,
                ColorValue = sharingNote.ColorValue,
                RevisionValue = 0,
                PagesCount = sharingNote.PagesCount,
                DeletedDate = null
            };
        }

        /// <summary>
        /// Creates the note from sharing note document.
        /// </summary>
        /// <param name="sharingNote">The sharing note.</param>
        /// <returns>Note.</returns>
        private Note CreateNoteFromSharingNote(SharingDocument sharingNote)
        {
            // Parses the note document's JsonItem again and copies its title, color and page
            // count.
            JsonSharingNote jsonNote = JsonNoteFromSharingNoteDocument(sharingNote);
            string noteNewId = Guid.NewGuid().ToString();
            return new Note
            {
                Id = noteNewId,
                Title = jsonNote.Title,
                CreationDate = DateTimeOffset.UtcNow,
                ColorValue = jsonNote.ColorValue,
                RevisionValue = 0,
                PagesCount = jsonNote.PagesCount,
                DeletedDate = null
            };
        }

        /// <summary>
        /// Creates the note pages.
        /// </summary>
        /// <param name="listJsonNotePageSharing">The list JSON of Note page</param>
        /// <param name="noteId">The note identifier.</param>
        /// <returns>List of NotePage.</returns>
        private IEnumerable<NotePage> CreateNotePagesInNoteFromSharingNote(IEnumerable<JsonSharingNotePage> listJsonNotePageSharing, string noteId)
        {
            // Builds one NotePage per JSON page. Each gets a new GUID, the given note id and the
            // image id carried in the JSON. An empty input gives an empty list.
            var listNotePage = new List<NotePage>();

            IFileSyncOperationService cloudOperationService = _containerService.Resolve<IFileSyncOperationService>();

            foreach (JsonSharingNotePage jsonNote in listJsonNotePageSharing)
            {
                string noteNewPageId = Guid.NewGuid().ToString();

                // PaperId values below 50000 are raised by 50000, and values of 50000 or more are
                // kept. For example, 120 becomes 50120, while 50120 stays 50120.
                var notePage = new NotePage
                {
                    Id = noteNewPageId,
                    SortOrder = jsonNote.SortOrder,
                    PaperId = jsonNote.PaperId < 50000 ? (jsonNote.PaperId + 50000) : jsonNote.PaperId,
                    PageId = jsonNote.PageId,
                    CreationDate = DateTimeOffset.UtcNow,
                    NoteId = noteId,
                    BlobImageId = jsonNote.BlobImageId,
                    Height = jsonNote.Height,
                    Width = jsonNote.Width,
                    LandscapeMode = jsonNote.LandscapeMode,
                    DeletedDate = null
                };
                listNotePage.Add(notePage);
            }
            return listNotePage;
        }

        /// <summary>
        /// Creates the card from sharing card.
        /// </summary>
        /// <param name="sharingCard">The sharing card.</param>
        /// <returns>Card.</returns>
        private Card CreateCardFromSharingCard(JsonSharingZipCard sharingCard)
        {
            // Fresh GUID, UTC creation time and revision 0. The title, color and page count come
            // from the zip JSON.
            string cardNewId = Guid.NewGuid().ToString();
            return new Card
            {
                Id = cardNewId,
                Title = sharingCard.Title,
                CreationDate = DateTimeOffset.UtcNow,
                ColorValue = sharingCard.ColorValue,
                RevisionValue = 0,
                PagesCount = sharingCard.PagesCount,
                DeletedDate = null
            };
        }

        /// <summary>
        /// Parses the card document and copies its title, color and page count onto a card with a
        /// new GUID.
        /// </summary>
        private Card CreateCardFromSharingCard(SharingDocument sharingCard)
        {
            main_shared.Domain.Models.JsonSharingCard jsonCard = JsonCardFromSharingCardDocument(sharingCard);
            string cardNewId = Guid.NewGuid().ToString();
            return new Card
            {
                Id = cardNewId,
                Title = jsonCard.Title,
                CreationDate = DateTimeOffset.UtcNow,
                ColorValue = jsonCard.ColorValue,
                RevisionValue = 0,
                PagesCount = jsonCard.PagesCount,
                DeletedDate = null
            };
        }

        /// <summary>
        /// Builds one CardPage per JSON page, with a new GUID, the given card id and the page's
        /// image id.
        /// </summary>
        private IEnumerable<CardPage> ListCardPagesInCardFromSharingCard(IEnumerable<JsonSharingCardPage> listJsonCardPageSharing, string cardId)
        {
            List<CardPage> listCardPages = new List<CardPage>();

            foreach (JsonSharingCardPage jsonCardPage in listJsonCardPageSharing)
            {
                string cardPageNewId = Guid.NewGuid().ToString();

                // Same PaperId rule as for note pages: for example, 7 becomes 50007, and 50007
                // stays unchanged.
                var cardPage = new CardPage
                {
                    Id = cardPageNewId,
                    SortOrder = jsonCardPage.SortOrder,
                    PaperId = jsonCardPage.PaperId < 50000 ? (jsonCardPage.PaperId + 50000) : jsonCardPage.PaperId,
                    PageId = jsonCardPage.PageId,
                    CreationDate = DateTimeOffset.UtcNow,
                    CardId = cardId,
                    BlobImageId = jsonCardPage.BlobImageId,
                    Height = jsonCardPage.Height,
                    Width = jsonCardPage.Width,
                    LandscapeMode = jsonCardPage.LandscapeMode,
                    DeletedDate = null
                };
                listCardPages.Add(cardPage);
            }
            return listCardPages;
        }

        /// <summary>
        /// Flashcard folder from sharing flashcard folder document
        /// </summary>
        /// <param name="sharingFlashCardFolder">The flashcard folder sharing dto</param>
        /// <param name="parentFlashCardFolderId">The parent id for the flashcardfolder model</param>
        /// <returns>FlashCardFolder dto item</returns>
        private FlashCardFolder FlashCardFolderFromSharingFlashCardFolderInParentFolder( SharingDocument sharingFlashCardFolder, string parentFlashCardFolderId)
        {

            // The title and color come from the folder document's JSON.
            JsonSharingFlashCardFolder jsonFlashCardFolder = JsonFlashCardFolderFromSharingFlashCardFolderDocument(sharingFlashCardFolder);

            // ParentFolderId ties the new folder to the destination folder the caller chose.
            string flashCardNewId = Guid.NewGuid().ToString();
            return new FlashCardFolder
            {
                Id = flashCardNewId,
                Title = jsonFlashCardFolder.Title,
                CreationDate = DateTimeOffset.UtcNow,
                ParentFolderId = parentFlashCardFolderId,
                ColorValue = jsonFlashCardFolder.ColorValue,
                DeletedDate = null
            };
        }

        /// <summary>
        /// Builds a flashcard from the plain JSON with a new GUID and a UTC creation time. The
        /// color, page count and location are copied, and the revision is set to 0.
        /// </summary>
        private FlashCard FlashCardFromJsonFlashCardSharing(JsonSharingFlashCard jsonSharingFlashCard)
        {
            string flashcardId = Guid.NewGuid().ToString();
            return new FlashCard
            {
                Id = flashcardId,
                CreationDate = DateTimeOffset.UtcNow,
                ColorValue = jsonSharingFlashCard.ColorValue,
                PagesCount = jsonSharingFlashCard.PagesCount,
                GeoLocation = jsonSharingFlashCard.GeoLocation,
                RevisionValue = 0

            };
        }

        /// <summary>
        /// Overload for the zip JSON. It sets the same fields in the same way as the plain version.
        /// </summary>
        private FlashCard FlashCardFromJsonFlashCardSharing(JsonSharingZipFlashCard jsonSharingFlashCard)
        {
            string flashcardId = Guid.NewGuid().ToString();
            return new FlashCard
            {
                Id = flashcardId,
                CreationDate = DateTimeOffset.UtcNow,
                ColorValue = jsonSharingFlashCard.ColorValue,
                PagesCount = jsonSharingFlashCard.PagesCount,
                GeoLocation = jsonSharingFlashCard.GeoLocation,
                RevisionValue = 0
            };
        }

        /// <summary>
        /// Builds one FlashCardPage per JSON page, linked to parentId, with a new GUID. IsBack,
        /// size, page id and landscape mode are copied as given.
        /// </summary>
        private IEnumerable<FlashCardPage> ListFlashCardPageInFlashCardFromListJsonFlashCardPageSharing(IEnumerable<JsonSharingFlashCardPage> listJsonSharingFlashCardPages, string parentId)
        {
            List<FlashCardPage> listFlashcardPage = new List<FlashCardPage>();

            foreach (JsonSharingFlashCardPage jsonSharingFlashCardPage in listJsonSharingFlashCardPages)
            {
                string flashcardPageId = Guid.NewGuid().ToString();
                // PaperId follows the same rule as for the other page types: values below 50000
                // are raised by 50000, so 300 becomes 50300.
                var flashcardPage = new FlashCardPage
                {
                    Id = flashcardPageId,

                    CreationDate = DateTimeOffset.UtcNow,
                    FlashCardId = parentId,
                    BlobImageId = jsonSharingFlashCardPage.BlobImageId,
                    IsBack = jsonSharingFlashCardPage.IsBack,
                    Height = jsonSharingFlashCardPage.Height,
                    Width = jsonSharingFlashCardPage.Width,
                    PageId = jsonSharingFlashCardPage.PageId,
                    PaperId = jsonSharingFlashCardPage.PaperId < 50000 ? (jsonSharingFlashCardPage.PaperId + 50000) : jsonSharingFlashCardPage.PaperId,
                    LandscapeMode = jsonSharingFlashCardPage.LandscapeMode
                };
                listFlashcardPage.Add(flashcardPage);
            }
            return listFlashcardPage;
        }

        #endregion

        #region Delete Item List

        /// <summary>
        /// Delete list of sharing document
        /// </summary>
        /// <param name="listSharingDocuments">The lis of sharing document</param>
        /// <param name="sharingDocumentService">The sharing document service</param>
        /// <returns></returns>
        private async Task DeleteSharingDocumentList(IEnumerable<SharingDocument> listSharingDocuments, ISharingDocumentService sharingDocumentService)
        {
            // Deletes the documents by id in the order given, so each caller sets the deletion
            // order through the list it passes.
            foreach (SharingDocument sharingDocument in listSharingDocuments)
            {
                await sharingDocumentService.DeleteAsync(sharingDocument.Id);
            }
        }

        /// <summary>
        /// Delete list of flashcard
        /// </summary>
        /// <param name="listFlashCard">list of flashcard</param>
        /// <returns></returns>
        private async Task DeleleteFlashCardList(IEnumerable<HomeItemDTO> listFlashCard)
        {
            // Rollback helper for flashcards. Each HomeItemId is looked up as a flashcard, and ids
            // with no matching record are skipped.
            IFlashCardService flashCardService = _containerService.Resolve<IFlashCardService>();
            IFlashCardPageService flashCardPageService = _containerService.Resolve<IFlashCardPageService>();
            _containerService.Resolve<ISharedFlashCardsService>();
            IFileSyncOperationService fileSyncOperationService = _containerService.Resolve<IFileSyncOperationService>();
            foreach (HomeItemDTO flashcard in listFlashCard)
            {
                FlashCard fc2 = await flashCardService.GetByIdAsync(flashcard.HomeItemId);
                if (fc2 != null)
                {
                    // The pages are listed by the flashcard's id before the flashcard itself is
                    // deleted.
                    IEnumerable<FlashCardPage> listFlashCardPageToDelete = flashCardPageService.ListOrderedByPageFromParentId(fc2.Id, false);
                    await flashCardService.DeleteAsync(fc2.Id);
                    foreach (FlashCardPage fcpage in listFlashCardPageToDelete)
                    {
                        await flashCardPageService.DeleteAsync(fcpage.Id);
                        // Removes the queued sync keyed by the page's image id. In the zip paths,
                        // this undoes the Create entry added when the image was copied.
                        await fileSyncOperationService.RemoveAsync(fcpage.BlobImageId);
                    }
                }
            }
        }

        /// <summary>
        /// Delete list of Note
        /// </summary>
        /// <param name="listNote">list of note</param>
        /// <returns></returns>
        private async Task DeleteNoteList(IEnumerable<HomeItemDTO> listNote)
        {
            // Rollback helper for notes. HomeItemIds without a matching note are skipped.
            INoteService noteService = _containerService.Resolve<INoteService>();
            INotePageService notePageService = _containerService.Resolve<INotePageService>();
            IFileSyncOperationService fileSyncOperationService = _containerService.Resolve<IFileSyncOperationService>();
            foreach (HomeItemDTO note in listNote)
            {
                Note noteDb = await noteService.GetByIdAsync(note.HomeItemId);
                if (noteDb != null)
                {
                    // The pages are listed by the note id before the note is deleted.
                    IEnumerable<NotePage> listNotePageToDelete = notePageService.ListOrderedByPageFromParentId(noteDb.Id, false);
                    await noteService.DeleteAsync(noteDb.Id);

                    foreach (NotePage notePage in listNotePageToDelete)
                    {
                        await notePageService.DeleteAsync(notePage.Id);
                        // Removes any queued sync for the page image, which undoes the Create
                        // entry added in the zip note path.
                        await fileSyncOperationService.RemoveAsync(notePage.BlobImageId);
                    }
                }
            }
        }

        /// <summary>
        /// Delete list of Card
        /// </summary>
        /// <param name="listCard">list of card</param>
        /// <returns></returns>
        private async Task DeleteCardList(IEnumerable<HomeItemDTO> listCard)
        {
            // Rollback helper for cards. HomeItemIds without a matching card are skipped.
            ICardService cardService = _containerService.Resolve<ICardService>();
            ICardPageService cardPageService = _containerService.Resolve<ICardPageService>();
            IFileSyncOperationService fileSyncOperationService = _containerService.Resolve<IFileSyncOperationService>();

            foreach (HomeItemDTO cardHomeItem in listCard)
            {
                Card cardDB = await cardService.GetByIdAsync(cardHomeItem.HomeItemId);
                if (cardDB != null)
                {
                    // The pages are listed by the card id before the card is deleted.
                    IEnumerable<CardPage> listCardPageToDelete = cardPageService.ListOrderedByPageFromParentId(cardDB.Id, false);
                    await cardService.DeleteAsync(cardDB.Id);
                    foreach (CardPage cardPage in listCardPageToDelete)
                    {
                        await cardPageService.DeleteAsync(cardPage.Id);
                        // Removes any queued sync for the page image, which undoes the Create
                        // entry added in the zip card path.
                        await fileSyncOperationService.RemoveAsync(cardPage.BlobImageId);
                    }
                }
            }
        }

        #endregion
    }
}
