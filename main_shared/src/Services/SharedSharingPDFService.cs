/*
 * Builds the content for a PDF export of one note, card or flashcard: a title plus a list of JPEG
 * file names in a fixed export folder. Each Prepare method loads the item, downloads its page
 * blobs and empties the export folder of old JPEGs. It then asks the image aggregation to write
 * one image per page (one combined image for flashcards) and records the names of the images that
 * were created. The methods return null when the id is empty, the item is missing, the download is
 * cancelled or, for flashcards, there are no pages.
 */
using System;
using System.Collections.Generic;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using DryIoc;
using sync_shared.Services;
using sync_shared.Domain.Models.Base;
using main_shared.Aggregations;

namespace main_shared.Services
{
    /// <summary>
    /// Service for preparing pdf export 
    /// </summary>
    public class SharedSharingPDFService : ISharedSharingPDFService
    {
        private readonly IContainer _containerService;
        private readonly ImageAggregation _imageAggregation;
        private readonly ISharedLocalImageService _sharedLocalImageService; 

        public SharedSharingPDFService(IContainer containerService)
        {
            _containerService = containerService;
            _imageAggregation = new ImageAggregation();
            _sharedLocalImageService = _containerService.Resolve<ISharedLocalImageService>();

        }             

        /// <summary>
        /// Uses an "exportpdf" folder under the user's Documents folder and creates it if needed.
        /// Every top-level .jpg there is deleted first, because each export reuses the names
        /// image_1.jpg, image_2.jpg and so on. Without this, leftovers from an earlier, longer
        /// export would remain beside the new images.
        /// </summary>
        private PDFContentDTO _GetAnEmptyExportContent(string title)
        {
            var documentfolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "exportpdf");            
            System.IO.Directory.CreateDirectory(documentfolder);

            var files = System.IO.Directory.EnumerateFiles(documentfolder, "*.jpg", System.IO.SearchOption.TopDirectoryOnly);
            foreach (var path in files)
            {
                System.IO.File.Delete(path);
            }

            var pdfContent = new PDFContentDTO()
            {
                Title = title,
                ListImageName = new List<string>(),
                ExportDirectoryPath = documentfolder,
            };
            return pdfContent;
        }

        /// <summary>
        /// Prepare images and title of a note for creation of pdf
        /// </summary>
        public async Task<PDFContentDTO> PreparePDFContentForNote(string noteId, bool annotated, CancellationToken token = default)
        {
            var noteService = _containerService.Resolve<INoteService>();
            var notePageService = _containerService.Resolve<INotePageService>();
            // get the note
            if (string.IsNullOrEmpty(noteId)) return null;
            var note = await noteService.GetByIdAsync(noteId);
            if (note is null) return null;

            // download all image
            var downloadservice = new BlobFileSynchroAggregation(_containerService);
            // The note's page blobs are fetched before the export folder is cleared or any page is
            // rendered. A cancellation seen after the download returns null without touching the
            // folder.
            await downloadservice.DownloadBlobFileForNotePagesAsync(noteId, trash: false, token);
            if (token.IsCancellationRequested) return null;

            // get empty pdf content
            var content = _GetAnEmptyExportContent(note.Title);
           
            // get notepages
            IEnumerable<NotePage> enumerable = notePageService.ListOrderedByPageFromParentId(noteId, false);
            // The index counts pages, not created images, and advances even when a page's image is
            // not created. With three pages where the second fails, the list holds image_1.jpg and
            // image_3.jpg.
            int index = 1;
            foreach (NotePage page in enumerable)
            {
                // prepare note page image
                string blobimagepath = null;
                // A page without BlobImageId passes a null image path to the aggregation.
                if (page.BlobImageId != null)
                {
                    blobimagepath = await _sharedLocalImageService.GetNotePageImagePath(page.BlobImageId);
                }
                // prepare note page layer
                string bloblayerpath = null;
                // The annotation layer is used only when annotated is true and the page has a
                // layer; otherwise a null layer path is passed.
                if (page.BlobLayerId != null & annotated) 
                {
                    bloblayerpath = await _sharedLocalImageService.GetNotePageLayerPath(page.BlobLayerId);
                }
               
                // prepare export of note page image
                string imageName = string.Format("image_{0}.jpg", index);
                // Returns whether the image file was written, and only then is its name recorded.
                var createdPageExport = _imageAggregation.CreateNotePageImageForExportPDF(blobimagepath, bloblayerpath, page.LandscapeMode, imageName);             

                // add to export pdf image name
                if (createdPageExport)
                {
                    content.ListImageName.Add(imageName);
                }

                index++;
                blobimagepath = null;
            }

            await Task.Delay(100);
            return content;
            
        }

        /// <summary>
        /// Prepare images and title of a card for creation of pdf
        /// </summary>
        public async Task<PDFContentDTO> PreparePDFContentForCard(string cardId, bool annotated, CancellationToken token = default)
        {
            // Follows the same flow as the note export, using the card services and the card page
            // image and layer paths. The page numbering and the annotation rule are identical.
            var cardService = _containerService.Resolve<ICardService>();
            var cardPageService = _containerService.Resolve<ICardPageService>();
            // get the card
             if (string.IsNullOrEmpty(cardId)) return null;
            var card = await cardService.GetByIdAsync(cardId);
            if (card is null) return null;

            // download all image
            var downloadservice = new BlobFileSynchroAggregation(_containerService);
            await downloadservice.DownloadBlobFileForCardPagesAsync(cardId, trash: false, token);
            if (token.IsCancellationRequested) return null;

            // get empty pdf content
            var content = _GetAnEmptyExportContent(card.Title);
            
            // get cardpages
            IEnumerable<CardPage> enumerable = cardPageService.ListOrderedByPageFromParentId(cardId, false);
            int index = 1;
            foreach (CardPage page in enumerable)
            {
                // prepare card page image
                string blobimagepath = null;
                if (page.BlobImageId != null)
                {
                    blobimagepath = await _sharedLocalImageService.GetCardPageImagePath(page.BlobImageId);
                }
                // prepare card page layer
                string bloblayerpath = null;
                if (page.BlobLayerId != null & annotated)
                {
                    bloblayerpath = await _sharedLocalImageService.GetCardPageLayerPath(page.BlobLayerId);
                }
                             
                // prepare export of card page image
                string imageName = string.Format("image_{0}.jpg", index);
                var createdPageExport = _imageAggregation.CreateCardPageImageForExportPDF(blobimagepath, bloblayerpath, page.LandscapeMode, imageName);
               
                // add to export pdf image name
                if (createdPageExport)
                {
                    content.ListImageName.Add(imageName);
                }

                index++;
                blobimagepath = null;
            }

            await Task.Delay(100);
            return content;

        }

        /// <summary>
        /// Prepare images and title of a flashcard for creation of pdf
        /// </summary>
        public async Task<PDFContentDTO> PreparePDFContentForFlashCard(string flashCardId, CancellationToken token = default)
        {
            // Flashcard exports always use the title "Flashcard" and never include annotation
            // layers, and all pages go into a single image named image_1.jpg.
            var flashCardService = _containerService.Resolve<IFlashCardService>();
            var flashcardPageService = _containerService.Resolve<IFlashCardPageService>();
            // get the flashcard
            if (string.IsNullOrEmpty(flashCardId)) return null;
            var flashCard = await flashCardService.GetByIdAsync(flashCardId);
            if (flashCard is null) return null;

            // download all image
            var downloadservice = new BlobFileSynchroAggregation(_containerService);
            await downloadservice.DownloadBlobFileForFlashCardPagesAsync(flashCardId, trash: false, token);
            if (token.IsCancellationRequested) return null;

            // get empty pdf content
            var content = _GetAnEmptyExportContent("Flashcard");

            // get flashcardpages
            IEnumerable<FlashCardPage> enumerable = flashcardPageService.ListOrderedByPageFromParentId(flashCardId, false);
            // A flashcard with no pages returns null; by this point the export folder has already
            // been emptied.
            if (enumerable.Count() == 0) return null;
            var listPages = enumerable.ToList();

            // prepare flashcard page recto image
            string blobimagerectopath = null;
            string blobimageversopath = null;
            // With exactly two pages, the first is the recto and the second the verso. With one
            // page, or more than two, only the first page is used and the verso path stays null.
            if (enumerable.Count() == 2)
            {
                // prepare flashcard page recto image
                FlashCardPage pageRecto = listPages[0];
                if (pageRecto.BlobImageId != null)
                {
                    blobimagerectopath = await _sharedLocalImageService.GetFlashCardPageImagePath(pageRecto.BlobImageId);
                }
                // prepare flashcard page verso image
                FlashCardPage pageverso = listPages[1];
                if (pageverso.BlobImageId != null)
                {
                    blobimageversopath = await _sharedLocalImageService.GetFlashCardPageImagePath(pageverso.BlobImageId);
                }
            }
            else
            {
                // prepare flashcard page recto image
                FlashCardPage pageRecto = listPages[0];
                if (pageRecto.BlobImageId != null)
                {
                    blobimagerectopath = await _sharedLocalImageService.GetFlashCardPageImagePath(pageRecto.BlobImageId);
                }
            }

            // prepare export of flashcard page image
            string imageName = string.Format("image_{0}.jpg", 1);
            // Recto and verso are combined into one image; if it is not created, the returned
            // content has an empty image list.
            var createdPageExport = _imageAggregation.CreateFlashCardPageImageForExportPDF(blobimagerectopath, blobimageversopath, imageName);

            // add to export pdf list of image name
            if (createdPageExport)
            {
                content.ListImageName.Add(imageName);
            }

            await Task.Delay(100);
            return content;

        }
    }
}
