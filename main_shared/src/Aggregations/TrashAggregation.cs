/*
 * Moves trashed items out of the trash for good, or back into use, with one method pair for each
 * kind of item: notes, cards, flash cards, memo pages and calendar pages. Each method takes
 * HomeItemDTO entries and looks up the real record by HomeItemId through a service resolved from
 * the DryIoc container. It then either deletes the record with its pages, or clears DeletedDate on
 * the record, its pages and its parent folders. Blob files attached to deleted pages are flagged
 * through the shared file sync service before the page rows are removed. Every method returns the
 * entries it could not handle, returns null for null input, and returns the whole input if any
 * step throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO;
using sync_shared;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;

namespace main_shared.Aggregations
{
    public class TrashAggregation : ITrashAggregation
    {
        /// <summary>
        /// Container from which every item, page, folder and agenda service is resolved at the
        /// start of each call.
        /// </summary>
        private readonly IContainer _containerService;
        private readonly IFileAggregation _fileAggregation;
        /// <summary>
        /// Resolved once in the constructor and shared by every remove method to flag the blob
        /// files of deleted pages.
        /// </summary>
        private readonly IFileSyncOperationService _fileSyncOperationService;

        public TrashAggregation(IContainer containerService)
        {
            _containerService = containerService;
            _fileAggregation = new FileAggregation();
            // Resolving here means IFileSyncOperationService must already be registered in the
            // container when this class is built.
            _fileSyncOperationService = _containerService.Resolve<IFileSyncOperationService>();
        }

        /// <summary>
        /// Permanently deletes trashed notes with their pages and the blobs behind those pages, and
        /// returns the entries that were skipped. A note counts as trashed only when it exists and
        /// its DeletedDate is set; any other entry goes into the returned list. For example, with
        /// three entries where only the second lacks a DeletedDate, the first and third are deleted
        /// and the result holds just the second entry.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RemoveNoteAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            var notePageService = _containerService.Resolve<INotePageService>();
            var noteService = _containerService.Resolve<INoteService>();
            var errorList = new List<HomeItemDTO>();

            try
            {
                // A null input comes straight back as null, so callers must tell null apart from
                // an empty result, which means every item was handled.
                if (trashItem == null)
                {
                    return trashItem!;
                }

                foreach (var item in trashItem)
                {
                    var note = await noteService.GetByIdAsync(item.HomeItemId);
                    // Items that exist but were never trashed are kept, not deleted, and are
                    // reported back through the error list.
                    if (note != null && note.DeletedDate != null)
                    {
                        // Pages are fetched before the note is deleted, since they are found
                        // through the note's Id.
                        var res = notePageService.ListOrderedByPageFromParentId(note.Id, true);

                        if (res != null)
                        {
                            foreach (var page in res)
                            {
                                // Each page can carry an image blob and a layer blob. Each one
                                // present is flagged deleted while the page row still holds its
                                // id, and only then is the page row removed.
                                if (page.BlobImageId != null)
                                {
                                    await _fileSyncOperationService.SetDeletedAsync(page.BlobImageId, true);
                                }

                                if (page.BlobLayerId != null)
                                {
                                    await _fileSyncOperationService.SetDeletedAsync(page.BlobLayerId, true);
                                }

                                await notePageService.DeleteAsync(page.Id);
                            }
                        }
                        
                        // The note row is deleted only after every one of its pages and blobs is
                        // handled, so a throw part-way through leaves the note row in place.
                        await noteService.DeleteAsync(note.Id);
                    }
                    else
                    {
                        errorList.Add(item);
                        continue;
                    }
                }

                return errorList;
            }
            catch (Exception ex)
            {
                // Any exception ends the whole batch and returns the full input, including items
                // already deleted earlier in the loop, so the result does not show which ones went
                // through.
                return trashItem!;
            }
        }

        /// <summary>
        /// Follows the same flow as note removal for cards and card pages: trashed cards are
        /// deleted along with their pages and both blob kinds on each page, and all other entries
        /// are returned.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RemoveCardAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            var cardPageService = _containerService.Resolve<ICardPageService>();
            var cardService = _containerService.Resolve<ICardService>();
            var errorList = new List<HomeItemDTO>();

            try
            {
                if (trashItem == null)
                {
                    return trashItem!;
                }

                foreach (var item in trashItem)
                {
                    var card = await cardService.GetByIdAsync(item.HomeItemId);

                    if (card != null && card.DeletedDate != null)
                    {
                        var res = cardPageService.ListOrderedByPageFromParentId(card.Id, true);

                        if (res != null)
                        {
                            foreach (var page in res)
                            {
                                if (page.BlobImageId != null)
                                {
                                    await _fileSyncOperationService.SetDeletedAsync(page.BlobImageId, true);
                                }

                                if (page.BlobLayerId != null)
                                {
                                    await _fileSyncOperationService.SetDeletedAsync(page.BlobLayerId, true);
                                }

                                await cardPageService.DeleteAsync(page.Id);
                            }
                        }
                        
                        await cardService.DeleteAsync(card.Id);
                    }
                    else
                    {
                        errorList.Add(item);
                        continue;
                    }
                }

                return errorList;
            }
            catch (Exception ex)
            {
                return trashItem!;
            }
        }

        /// <summary>
        /// Follows the same flow for flash cards, except that each flash card page flags only its
        /// image blob before the page row is deleted.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RemoveFlashCardAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            var flashcardPageService = _containerService.Resolve<IFlashCardPageService>();
            var flashcardService = _containerService.Resolve<IFlashCardService>();
            var errorList = new List<HomeItemDTO>();

            try
            {
                if (trashItem == null)
                {
                    return trashItem!;
                }

                foreach (var item in trashItem)
                {
                    var flashcard = await flashcardService.GetByIdAsync(item.HomeItemId);

                    if (flashcard != null && flashcard.DeletedDate != null)
                    {
                        var res = flashcardPageService.ListOrderedByPageFromParentId(flashcard.Id, true);
                        if (res != null)
                        {
                            foreach (var page in res)
                            {
                                if (page.BlobImageId != null)
                                {
                                    await _fileSyncOperationService.SetDeletedAsync(page.BlobImageId, true);
                                }

                                await flashcardPageService.DeleteAsync(page.Id);
                            }
                        }

                        await flashcardService.DeleteAsync(flashcard.Id);
                    }
                    else
                    {
                        errorList.Add(item);
                        continue;
                    }
                }

                return errorList;
            }
            catch (Exception ex)
            {
                return trashItem!;
            }
        }

        /// <summary>
        /// Memo pages are handled alone, with no pages or folders under them. A trashed page has
        /// its image blob flagged and its row deleted, and entries that are not found or not
        /// trashed are returned.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RemoveMemoPageAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            var memoPageService = _containerService.Resolve<IMemoPageService>();

            var errorList = new List<HomeItemDTO>();

            try
            {
                if(trashItem == null)
                {
                    return trashItem!;
                }

                foreach (var item in trashItem)
                {
                    var memoPage = await memoPageService.GetByIdAsync(item.HomeItemId);

                    if(memoPage != null && memoPage.DeletedDate != null)
                    {
                        if(memoPage.BlobImageId != null)
                        {
                            await _fileSyncOperationService.SetDeletedAsync(memoPage.BlobImageId, true);
                        }

                        await memoPageService.DeleteAsync(memoPage.Id);
                    }
                    else
                    {
                        errorList.Add(item);
                        continue;
                    }
                }

                return errorList;
            }
            catch(Exception ex)
            {
                return trashItem!;
            }
        }

        /// <summary>
        /// Calendar pages are removed the same way as memo pages. Only the page row and its image
        /// blob are touched; the calendar record is not read or updated.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RemoveCalendarPageAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            var calendarPageService = _containerService.Resolve<ICalendarPageService>();
            var errorList = new List<HomeItemDTO>();

            try
            {
                if (trashItem == null)
                {
                    return trashItem!;
                }

                foreach (var item in trashItem)
                {
                    var calendarpage = await calendarPageService.GetByIdAsync(item.HomeItemId);

                    if (calendarpage != null && calendarpage.DeletedDate != null)
                    {

                        if (calendarpage.BlobImageId != null)
                        {
                            await _fileSyncOperationService.SetDeletedAsync(calendarpage.BlobImageId, true);
                        }

                        await calendarPageService.DeleteAsync(calendarpage.Id);
                    }
                    else
                    {
                        errorList.Add(item);
                        continue;
                    }
                }

                return errorList;
            }
            catch (Exception ex)
            {
                return trashItem!;
            }
        }

        /// <summary>
        /// Brings trashed notes back by clearing DeletedDate on the note, on every page listed for
        /// it and on up to six ancestor folders. NotesCount is raised on the immediate parent
        /// folder only. Entries whose note is missing or not trashed are returned in the error
        /// list.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RestoreNoteAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            var noteFolderService = _containerService.Resolve<INoteFolderService>();
            var noteService = _containerService.Resolve<INoteService>();
            var notePageService = _containerService.Resolve<INotePageService>();
            var errorList = new List<HomeItemDTO>();

            try
            {
                if (trashItem == null)
                {
                    return trashItem!;
                }

                foreach (var item in trashItem)
                {
                    var note = await noteService.GetByIdAsync(item.HomeItemId);

                    if (note != null && note.DeletedDate != null)
                    {
                        // The walk starts at the note's own folder; a note without a NoteFolderId
                        // skips the walk entirely.
                        string? parentFolderId = note.NoteFolderId;
                        var goUp = parentFolderId != null;
                        // index equals 5 only on the first pass, which is how the immediate parent
                        // is picked out for the count change.
                        var index = 5; //depth ng 5

                        // Update item.DeleteDate to null
                        while (parentFolderId != null && goUp)
                        {
                            // A folder id that no longer resolves stops the walk: folders already
                            // visited stay updated, and those above are not visited.
                            var noteFolder = await noteFolderService.GetByIdAsync(parentFolderId);

                            if (noteFolder != null)
                            {
                                noteFolder.DeletedDate = null;
                                // Only the direct parent, which is the note's own NoteFolderId,
                                // gets NotesCount raised by one; higher folders only have
                                // DeletedDate cleared.
                                if (index == 5) // Details to add in one level above; not in higher levels
                                {
                                    noteFolder.NotesCount++;
                                }

                                await noteFolderService.UpdateAsync(noteFolder.Id, noteFolder);

                                parentFolderId = noteFolder.ParentFolderId;
                                // The post-decrement compares before lowering. Checks run with
                                // index 5, 4, 3, 2 and 1 and pass, then the check with 0 fails, so
                                // at most six folders are updated. Short-circuiting skips the
                                // decrement when there is no further parent.
                                goUp = parentFolderId != null && index-- > 0;
                            }
                            else
                            {
                                goUp = false;
                            }
                        }

                        // Update Note's DeleteDate to null
                        note.DeletedDate = null;
                        // The note is saved after its folders, so a throw during the folder walk
                        // leaves the note still trashed while some folders are already restored.
                        await noteService.UpdateAsync(note.Id, note);

                        // Update NotePage's DeleteDate to null
                        var notePage = notePageService.ListOrderedByPageFromParentId(note.Id, true);
                        // A null page list throws here, and the catch then returns the whole
                        // input.
                        foreach (var m in notePage)
                        {
                            m!.DeletedDate = null;
                            await notePageService.UpdateAsync(m.Id, m);
                        }
                    }
                    else
                    {
                        errorList.Add(item);
                        continue;
                    }
                }

                return errorList;
            }
            catch (Exception ex)
            {
                return trashItem!;
            }
        }

        /// <summary>
        /// Restores cards the same way: the card, its pages and up to six ancestor card folders
        /// lose DeletedDate, and only the direct parent's CardsCount rises by one.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RestoreCardAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            var cardFolderService = _containerService.Resolve<ICardFolderService>();
            var cardService = _containerService.Resolve<ICardService>();
            var cardPageService = _containerService.Resolve<ICardPageService>();
            var errorList = new List<HomeItemDTO>();

            try
            {
                if (trashItem == null)
                {
                    return trashItem!;
                }

                foreach (var item in trashItem)
                {
                    var card = await cardService.GetByIdAsync(item.HomeItemId);

                    if (card != null && card.DeletedDate != null)
                    {
                        string? parentFolderId = card.CardFolderId;
                        var goUp = parentFolderId != null;
                        var index = 5; //depth ng 5

                        // Update item.DeleteDate to null
                        while (parentFolderId != null && goUp)
                        {
                            var cardFolder = await cardFolderService.GetByIdAsync(parentFolderId);

                            if (cardFolder != null)
                            {
                                cardFolder.DeletedDate = null;
                                if (index == 5) // Details to add in one level above; not in higher levels
                                {
                                    cardFolder.CardsCount++;
                                }

                                await cardFolderService.UpdateAsync(cardFolder.Id, cardFolder);

                                parentFolderId = cardFolder.ParentFolderId;
                                // Same depth limit as for notes: with index counting down from 5
                                // to 0, the sixth folder is the last one visited.
                                goUp = parentFolderId != null && index-- > 0;
                            }
                            else
                            {
                                goUp = false;
                            }
                        }

                        // Update Card's DeleteDate to null
                        card.DeletedDate = null;
                        await cardService.UpdateAsync(card.Id, card);

                        // Update CardPage's DeleteDate to null
                        var cardPage = cardPageService.ListOrderedByPageFromParentId(card.Id, true);
                        foreach (var m in cardPage)
                        {
                            m!.DeletedDate = null;
                            await cardPageService.UpdateAsync(m.Id, m);
                        }
                    }
                    else
                    {
                        errorList.Add(item);
                        continue;
                    }
                }

                return errorList;
            }
            catch (Exception ex)
            {
                return trashItem!;
            }
        }

        /// <summary>
        /// Restores flash cards like notes and cards, but any flash card that is found is restored
        /// whether or not DeletedDate is set, so only missing ones are reported back. When the
        /// direct parent folder has a SessionIndex, the card's session fields are also reset.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RestoreFlashCardAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            var flashcardFolderService = _containerService.Resolve<IFlashCardFolderService>();
            var flashcardService = _containerService.Resolve<IFlashCardService>();
            var flashcardPageService = _containerService.Resolve<IFlashCardPageService>();
            var errorList = new List<HomeItemDTO>();

            try
            {
                if (trashItem == null)
                {
                    return trashItem!;
                }

                foreach (var item in trashItem)
                {
                    var flashcard = await flashcardService.GetByIdAsync(item.HomeItemId);

                    if (flashcard != null)
                    {
                        string? parentFolderId = flashcard.FlashCardFolderId;
                        var goUp = parentFolderId != null;
                        var index = 5; //depth ng 5

                        // Update item.DeleteDate to null
                        while (parentFolderId != null && goUp)
                        {
                            var flashcardFolder = await flashcardFolderService.GetByIdAsync(parentFolderId);

                            if (flashcardFolder != null)
                            {
                                flashcardFolder.DeletedDate = null;
                                if (index == 5) // Details to add in one level above; not in higher levels
                                {
                                    flashcardFolder.FlashCardsCount++;

                                    // If the parent has no SessionIndex, the card's session fields
                                    // stay as they were.
                                    if (flashcardFolder.SessionIndex != null)
                                    {
                                        // SessionSequence becomes the folder's SessionIndex plus
                                        // one, wrapped to 0 through 9, as text: SessionIndex 3
                                        // gives "4" and 9 gives "0". SessionBox is then set to 1
                                        // and SessionViewed to false.
                                        flashcard.SessionSequence = ((flashcardFolder.SessionIndex + 1) % 10).ToString();
                                        flashcard.SessionBox = 1;
                                        flashcard.SessionViewed = false;
                                    }
                                }

                                await flashcardFolderService.UpdateAsync(flashcardFolder.Id, flashcardFolder);

                                parentFolderId = flashcardFolder.ParentFolderId;
                                // Same depth rule as above: at most six folders are cleared before
                                // the walk stops.
                                goUp = parentFolderId != null && index-- > 0;
                            }
                            else
                            {
                                goUp = false;
                            }
                        }

                        // Update Flash Card's DeleteDate to null
                        flashcard.DeletedDate = null;
                        
                        // This single update saves both the cleared DeletedDate and any session
                        // fields set during the folder walk, so it must stay after the loop.
                        await flashcardService.UpdateAsync(flashcard.Id, flashcard);

                        // Update FlashCardPage's DeleteDate to null
                        var flashcardPages = flashcardPageService.ListOrderedByPageFromParentId(flashcard.Id, true);
                        foreach (var flashcardPage in flashcardPages)
                        {
                            flashcardPage!.DeletedDate = null;
                            await flashcardPageService.UpdateAsync(flashcardPage.Id, flashcardPage);
                        }
                    }
                    else
                    {
                        errorList.Add(item);
                        continue;
                    }
                }

                return errorList;
            }
            catch (Exception ex)
            {
                return trashItem!;
            }
        }

        /// <summary>
        /// Restores memo pages alone: any page that is found has DeletedDate cleared and is saved,
        /// with no folder or count touched, and ids that resolve to nothing are returned.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RestoreMemoPageAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            var memoPageService = _containerService.Resolve<IMemoPageService>();
            var errorList = new List<HomeItemDTO>();

            try
            {
                if(trashItem == null)
                {
                    return trashItem!;
                }

                foreach (var item in trashItem)
                {
                    var memoPage = await memoPageService.GetByIdAsync(item.HomeItemId);

                    if (memoPage != null)
                    {
                        // Update MemoPage's DeleteDate to null
                        memoPage.DeletedDate = null;
                        await memoPageService.UpdateAsync(memoPage.Id, memoPage);
                    }
                    else
                    {
                        errorList.Add(item);
                    }
                }

                return errorList;
            }
            catch (Exception ex)
            {
                return trashItem!;
            }
        }

        /// <summary>
        /// Any calendar page that is found has DeletedDate cleared and its calendar's PagesCount
        /// raised by one, even if the page was not in the trash; ids that resolve to nothing are
        /// returned.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RestoreCalendarPageAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            var calendarPageService = _containerService.Resolve<ICalendarPageService>();
            var agendaService = _containerService.Resolve<IAgendaService>();
            var errorList = new List<HomeItemDTO>();

            try
            {
                if (trashItem == null)
                {
                    return trashItem!;
                }

                foreach (var item in trashItem)
                {
                    var calendarPage = await calendarPageService.GetByIdAsync(item.HomeItemId);

                    if (calendarPage != null)
                    {
                        // Update CalendarPage's DeleteDate to null
                        calendarPage.DeletedDate = null;
                        await calendarPageService.UpdateAsync(calendarPage.Id, calendarPage);

                        //Update Calendar's
                        var calendar = await agendaService.GetByIdAsync(calendarPage.CalendarId);
                        // A missing calendar throws here, after the page has already been saved,
                        // and the catch then returns the whole input.
                        calendar.PagesCount++;
                        await agendaService.UpdateAsync(calendar.Id, calendar);
                    }
                    else
                    {
                        errorList.Add(item);
                    }
                }

                return errorList;
            }
            catch (Exception ex)
            {
                return trashItem!;
            }
        }
    }
}
