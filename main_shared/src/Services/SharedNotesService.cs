/*
 * Keeps notes, their pages and their folders consistent while reading, listing, reordering,
 * copying, moving and deleting them, and keeps each note's page counter and each folder's note and
 * revision counters in step. The note, page and folder services resolved at construction do every
 * read and write. File sync, reminder and analytics services are resolved from the container only
 * inside the methods that need them. Methods that change pages renumber SortOrder from 1 and then
 * write the new count back to the owning note; methods that change folders either adjust counters
 * one note at a time or rebuild them from the folder's current note list. Every public method ends
 * in a catch-all, so failures come back as null, false or the unchanged input list rather than as
 * exceptions.
 */
using DryIoc;

using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO;

using mixpanel_shared.Domain.Services;

using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Services;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace main_shared.Services
{
    /// <summary>
    /// Works as a facade over the note, page and folder services. It holds no state of its own
    /// beyond the resolved services, so each call reloads what it needs by id and writes changes
    /// back through UpdateAsync.
    /// </summary>
    public class SharedNotesService : ISharedNotesService
    {
        /// <summary>
        /// The container is kept after construction because some services (file sync, reminders,
        /// analytics) are resolved per call rather than up front.
        /// </summary>
        private readonly IContainer _containerService;
        private readonly INotePageService _notePageService;
        private readonly INoteService _noteService;
        private readonly INoteFolderService _noteFolderService;

        /// <summary>
        /// Resolves the three core services immediately, so they must already be registered in the
        /// container when this service is built; the other services only need to be registered by
        /// the time the method that uses them runs.
        /// </summary>
        public SharedNotesService(IContainer containerService)
        {
            _containerService = containerService;
            _notePageService = _containerService.Resolve<INotePageService>();
            _noteService = _containerService.Resolve<INoteService>();
            _noteFolderService = _containerService.Resolve<INoteFolderService>();
        }

        /// <summary>
        /// Returns the note DTO from the note service as is, including soft-deleted notes. A
        /// missing note and a thrown exception both give null, so callers cannot tell the two
        /// apart.
        /// </summary>
        public async Task<sync_shared.Services.OpenAPI.v1.NoteDTO> GetByIdAsync(string noteId)
        {
            try
            {
                var note = await _noteService.GetByIdAsync(noteId);
                if (note != null)
                {
                    return note;
                }

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Follows a page to its owning note in two lookups. Gives null when the page is missing,
        /// when its NoteId is null or empty, when the note lookup finds nothing, or when either
        /// lookup throws.
        /// </summary>
        public async Task<sync_shared.Services.OpenAPI.v1.NoteDTO> GetNoteForPageByIdAsync(string notepageId)
        {
            try
            {
                var notepage = await _notePageService.GetByIdAsync(notepageId);
                if (notepage != null)
                {
                    // A page with no NoteId is treated as orphaned, and the note service is not
                    // called with an empty id.
                    if (string.IsNullOrEmpty(notepage.NoteId))
                    {
                        return null;
                    }
                    return await _noteService.GetByIdAsync(notepage.NoteId);
                }

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the note lookup above, this treats a folder with a DeletedDate as if it did not
        /// exist, so soft-deleted folders come back as null.
        /// </summary>
        public async Task<sync_shared.Services.OpenAPI.v1.NoteFolderDTO> GetFolderByIdAsync(string folderId)
        {
            try
            {
                var notefolder = await _noteFolderService.GetByIdAsync(folderId);
                if (notefolder != null)
                {
                    if (!notefolder.DeletedDate.HasValue)
                    {
                        return notefolder;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true when the note service reports at least one revised note. An exception also
        /// gives false, so false means "none found or could not check".
        /// </summary>
        public async Task<bool> IsNoteScoringInUse()
        {
            try
            {
                // if 1 note or more revised (in use)
                var firstnote = await _noteService.GetAnyRevisedAsync();
                if (firstnote != null)
                    return true;


                return false;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Works the same way as the scoring check, using the note service's active-note query; an
        /// exception reads as "no active notes".
        /// </summary>
        public async Task<bool> IsOneOrMoreNotesActive()
        {
            try
            {
                // if 1 note or more active
                var firstnote = await _noteService.GetAnyActiveAsync();
                if (firstnote != null)
                    return true;


                return false;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists a note's pages in page order. The include-deleted flag is true only when the note
        /// itself carries a DeletedDate, which is the case for trash notes built by
        /// DeletePagesFromNote, whose pages are all stamped deleted. A missing note or an exception
        /// gives null.
        /// </summary>
        public async Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> ListOfNotePagesForNoteAsync(string noteId)
        {
            try
            {
                var note = await _noteService.GetByIdAsync(noteId);
                if (note == null)
                {
                    return null;
                }
                bool includeDeleted = note.DeletedDate.HasValue;


                var notePages = _notePageService.ListOrderedByPageFromParentId(noteId, includeDeleted);

                // ToList runs the enumeration inside the try, so errors raised while reading pages
                // are caught here and not later in the caller. Task.FromResult only wraps the
                // result, which is already complete.
                return await Task.FromResult(notePages.ToList<sync_shared.Services.OpenAPI.v1.NotePageDTO>());



            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one browsing entry per note that has at least one page, with every page attached.
        /// A folder id must name an existing folder; the raw folder service is used here, so
        /// soft-deleted folders are not filtered out as they are in GetFolderByIdAsync. The result
        /// is null when the folder is missing, when the note list is null or when anything throws,
        /// and an empty list when no note has pages.
        /// </summary>
        public async Task<IEnumerable<NoteBrowsingDTO>> ListOfNoteBrowsingAsync(string folderId)
        {
            var noteBrowsing = new List<NoteBrowsingDTO>();
            try
            {

                IEnumerable<sync_shared.Domain.Models.Note> notesList;
                // if note folder == null // individual note
                if (folderId != null)
                {
                    var notefolder = await _noteFolderService.GetByIdAsync(folderId);
                    if (notefolder == null)
                    {
                        return null;
                    }

                     // The id is taken from the loaded folder, which proves the folder exists
                     // before its notes are listed.
                     notesList = _noteService.ListByParentId(notefolder.Id);
                }
                else
                {
                    // folderId is null on this branch, so the note service is queried with a null
                    // parent id.
                    notesList = _noteService.ListByParentId(folderId);


                }
                if (notesList != null)
                {
                    // fetch pages for each note in the folder
                    foreach (var note in notesList)
                    {
                        // This call passes no include-deleted flag, unlike
                        // ListOfNotePagesForNoteAsync, so it uses the page service's default
                        // behaviour.
                        var pagesList = _notePageService.ListOrderedByPageFromParentId(note.Id);
                        // Count() runs the page query once more; a note whose query gives no pages
                        // is skipped entirely instead of appearing with an empty page list.
                        if (pagesList == null || pagesList.Count() < 1)
                        {
                            continue; // don't insert empty note !!
                        }
                        // PagesCount is copied from the stored note counter, not from pagesList,
                        // so the two can differ if the counter has drifted.
                        var notebrowing = new NoteBrowsingDTO
                        {
                            ColorValue = note.ColorValue,
                            CreationDate = note.CreationDate,
                            Id = note.Id,
                            PagesCount = note.PagesCount,
                            Title = note.Title,
                            NoteFolderId = note.NoteFolderId,
                            Pages = pagesList.ToList<sync_shared.Services.OpenAPI.v1.NotePageDTO>(),
                        };
                        noteBrowsing.Add(notebrowing);
                    }

                    return await Task.FromResult(noteBrowsing);
                }

            }
            catch (Exception ex)
            {
                return null;
            }
            // Reached only when the note service returned a null list for the folder.
            return null;
        }
        /// <summary>
        /// Works like ListOfNoteBrowsingAsync, but attaches only each note's first page, for
        /// previews. Here a folder id is required: a null or unknown id fails the folder lookup and
        /// returns null.
        /// </summary>
        public async Task<IEnumerable<NoteBrowsingDTO>> ListOfNotePreviewAsync(string folderId)
        {
            var noteBrowsing = new List<NoteBrowsingDTO>();
            try
            {

                var notefolder = await _noteFolderService.GetByIdAsync(folderId);
                if (notefolder == null)
                {
                    return null;
                }

                var notesList = _noteService.ListByParentId(folderId);

                if (notesList != null)
                {
                    // fetch pages for each note in the folder
                    foreach (var note in notesList)
                    {
                        var pagesList = _notePageService.ListOrderedByPageFromParentId(note.Id);
                        if (pagesList == null || pagesList.Count() < 1)
                        {
                            continue; // don't insert empty note !!
                        }
                        // The first page in page order stands in for the whole note in the
                        // preview.
                        sync_shared.Services.OpenAPI.v1.NotePageDTO first = pagesList.FirstOrDefault();
                        // The layer blob id is cleared on the page object being returned; nothing
                        // here writes this change back through UpdateAsync.
                        first.BlobLayerId = null;
                        var notebrowing = new NoteBrowsingDTO
                        {
                            ColorValue = note.ColorValue,
                            CreationDate = note.CreationDate,
                            Id = note.Id,
                            PagesCount = note.PagesCount,
                            Title = note.Title,
                            NoteFolderId = note.NoteFolderId,
                            Pages = new List<sync_shared.Services.OpenAPI.v1.NotePageDTO>() { first },
                        };
                        noteBrowsing.Add(notebrowing);
                    }

                    return await Task.FromResult(noteBrowsing);
                }

            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Applies new sort orders sent by the caller. Each page is reloaded by id, only its
        /// SortOrder is taken from the input, and it is saved, so no other client field is written.
        /// Ids that are not found are skipped silently. Example: input A with order 2 and B with
        /// order 1 saves both and returns B then A. Pages are saved one at a time, so an exception
        /// partway through leaves the earlier pages updated and returns null.
        /// </summary>
        public async Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> ListOfReOrderedNotePagesAsync(IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO> listNotePage)
        {
            try
            {
                if (listNotePage == null)
                {
                    return null;
                }

                var updatedList = new List<sync_shared.Services.OpenAPI.v1.NotePageDTO>();
                foreach (var notePage in listNotePage)
                {
                    var retNotePage = await _notePageService.GetByIdAsync(notePage.Id);
                    if (retNotePage != null)
                    {
                        retNotePage.SortOrder = notePage.SortOrder;
                        await _notePageService.UpdateAsync(retNotePage.Id, retNotePage);
                        updatedList.Add(retNotePage);
                    }
                }

                // The result is sorted by the new SortOrder and holds only pages that were found,
                // not the note's full page list.
                return await Task.FromResult(updatedList.OrderBy(p => p.SortOrder).ToList());

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Appends a new page built from a cached image to the end of a note. The new GUID serves
        /// as both page id and image blob id. Example: a note with PagesCount 3 gets a page with
        /// SortOrder 4, and its counter becomes 4. Nothing is written unless the image copy returns
        /// a non-empty result; a missing note or a failed copy returns null.
        /// </summary>
        public async Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> AddImageToNote(string pathToImage, string noteId, bool landscape = false)
        {
            try
            {
                // Resolved per call, so the file sync service only has to be registered by the
                // time an image is added.
                var fileSyncOperationService = _containerService.Resolve<IFileSyncOperationService>();

                var note = await _noteService.GetByIdAsync(noteId);
                if (note != null)
                {
                    // The file aggregation is created directly instead of being resolved from the
                    // container.
                    IFileAggregation fileAggregationService = new main_shared.Aggregations.FileAggregation();

                    var newId = Guid.NewGuid().ToString();
                    var notePage = new sync_shared.Domain.Models.NotePage()
                    {
                        Id = newId,
                        SortOrder = note.PagesCount + 1,
                        NoteId = note.Id,
                        BlobImageId = newId,
                        LandscapeMode = landscape,
                    };

                    // The copy comes first, so a failed copy leaves no sync entry, no page and no
                    // counter change behind.
                    if (!string.IsNullOrEmpty(fileAggregationService.CopyImageFromCacheToDocument(pathToImage, notePage.BlobImageId, BlobImageType.NotePageImage)))
                    {
                        // The sync entry is queued as Pending before the page record is added, so
                        // the blob is tracked for upload from the moment the page exists.
                        await fileSyncOperationService.AddAsync(notePage.BlobImageId, CloudOperationType.Pending, BlobImageType.NotePageImage, 100);
                        await _notePageService.AddAsync(notePage);

                        // The counter is raised only after the page is stored, which keeps
                        // PagesCount equal to the highest SortOrder used for appending.
                        note.PagesCount++;
                        await _noteService.UpdateAsync(note.Id, note);

                        return await Task.FromResult(_notePageService.ListOrderedByPageFromParentId(noteId).ToList<sync_shared.Services.OpenAPI.v1.NotePageDTO>());

                    }
                    else
                    {
                        return null;
                    }
                }

            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Duplicates the given pages onto the end of a note. Each source page is reloaded by id,
        /// its page, paper, size and orientation fields are copied, and its image blob is copied to
        /// a new id that also serves as the new page id. A null or empty list, or an unknown note,
        /// returns null.
        /// </summary>
        public async Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> CopyPagesToNote(IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO> listPages, string noteId)
        {
            try
            {
                var fileSyncOperationService = _containerService.Resolve<IFileSyncOperationService>();

                // The target note is loaded before the list is checked, so that lookup runs even
                // when the call then returns null for an empty list.
                var note = await _noteService.GetByIdAsync(noteId);
                if (listPages == null)
                {
                    return null;
                }
                if (listPages.Count() == 0)
                {
                    return null;
                }
                if (note != null)
                {
                    // A local counter tracks the next free position, and the note's counter is
                    // written once, after the loop.
                    int notePageCount = note.PagesCount;
                    IFileAggregation fileAggregationService = new main_shared.Aggregations.FileAggregation();

                    foreach (var page in listPages)
                    {
                        var pg = await _notePageService.GetByIdAsync(page.Id);

                        var newId = Guid.NewGuid().ToString();
                        var newNotePage = new sync_shared.Domain.Models.NotePage()
                        {
                            Id = newId,
                            SortOrder = notePageCount + 1,
                            NoteId = note.Id,
                            PageId = pg.PageId,
                            PaperId = pg.PaperId,
                            Height = pg.Height,
                            Width = pg.Width,
                            BlobImageId = newId,
                            LandscapeMode = pg.LandscapeMode,
                        };

                        // Only a successful blob copy adds the page and advances the counter, so a
                        // failed copy leaves no gap. Example: a target with 2 pages and 3 source
                        // pages where the second copy fails gives new pages at 3 and 4, and
                        // PagesCount becomes 4.
                        if (!string.IsNullOrEmpty(fileAggregationService.CopyImageFromDocumentToDocument(pg.BlobImageId, newNotePage.BlobImageId, BlobImageType.NotePageImage)))
                        {
                            await fileSyncOperationService.AddAsync(newNotePage.BlobImageId, CloudOperationType.Pending, BlobImageType.NotePageImage, 100);
                            await _notePageService.AddAsync(newNotePage);

                            notePageCount++;
                        }
                    }

                    // The note counter is saved even when no copy succeeded, in which case it is
                    // rewritten unchanged.
                    note.PagesCount = notePageCount;
                    await _noteService.UpdateAsync(note.Id, note);

                    return await Task.FromResult(_notePageService.ListOrderedByPageFromParentId(noteId).ToList<sync_shared.Services.OpenAPI.v1.NotePageDTO>());
                }

            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Moves pages from their current notes to the end of a target note, then renumbers each
        /// source note from 1 and writes back its count. A source note left with no pages is
        /// deleted, and its folder's counters are rebuilt. A null or empty list, or an unknown
        /// target note, returns null.
        /// </summary>
        public async Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> MovePagesToNote(IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO> listPages, string noteId)
        {
            try
            {
                var note = await _noteService.GetByIdAsync(noteId);
                if (listPages == null)
                {
                    return null;
                }
                if (listPages.Count() == 0)
                {
                    return null;
                }
                if (note != null)
                {
                    // Pages already on the target are dropped from the list. Where is lazy, so
                    // this filter runs again on every Count() and on the loop below.
                    listPages = listPages.Where(p => p.NoteId != note.Id);
                    if (listPages.Count() == 0)
                    {
                        // If every page already belongs to the target, nothing is written and the
                        // target's current page list is returned.
                        return await Task.FromResult(_notePageService.ListOrderedByPageFromParentId(noteId).ToList<sync_shared.Services.OpenAPI.v1.NotePageDTO>());
                    }

                    int notePageCount = note.PagesCount;
                    foreach (var page in listPages)
                    {
                        // The source note is taken from the NoteId on the caller's DTO, not from
                        // the stored page, so it reflects where the caller believes the page sits.
                        var prevNote = await _noteService.GetByIdAsync(page.NoteId);
                        var pg = await _notePageService.GetByIdAsync(page.Id);

                        // Moved pages are appended in input order. Example: a target with 2 pages
                        // receiving two pages gives them SortOrder 3 and 4.
                        if (pg != null)
                        {
                            pg.NoteId = note.Id;
                            pg.SortOrder = notePageCount + 1;
                            await _notePageService.UpdateAsync(pg.Id, pg);
                            notePageCount = notePageCount + 1;
                        }

                        // previous note
                        if (prevNote != null)
                        {
                            if (prevNote.Id != note.Id)
                            {
                                // The source note is renumbered after every moved page, so pages
                                // taken from one source are renumbered repeatedly. Example: moving
                                // two of note X's three pages leaves X with pages 1 and 2 after
                                // the first move, then page 1 with PagesCount 1 after the second.
                                var prevNotePages = _notePageService.ListOrderedByPageFromParentId(prevNote.Id);
                                if (prevNotePages != null && prevNotePages.Count() > 0)
                                {
                                    int prevNotePageCount = 0;
                                    foreach (var pgp in prevNotePages)
                                    {
                                        pgp.SortOrder = prevNotePageCount + 1;
                                        await _notePageService.UpdateAsync(pgp.Id, pgp);
                                        prevNotePageCount = prevNotePageCount + 1;
                                    }
                                    prevNote.PagesCount = prevNotePageCount;
                                    await _noteService.UpdateAsync(prevNote.Id, prevNote);
                                }
                                else
                                {
                                    // prev note has no more pages
                                    await _noteService.DeleteAsync(prevNote.Id);
                                    // Deleting the empty source note changes its folder's makeup,
                                    // so the folder's counters are recomputed below from its
                                    // current note list.
                                    var prevNoteFolder = await _noteFolderService.GetByIdAsync(prevNote.NoteFolderId);
                                    if (prevNoteFolder != null)
                                    {
                                        // update note count for folder
                                        var prevNotes = _noteService.ListByParentId(prevNoteFolder.Id);

                                        // All four revision counters are reset and rebuilt from
                                        // scratch instead of being adjusted by one, so earlier
                                        // drift is corrected as well.
                                        prevNoteFolder.NotRevised = 0;
                                        prevNoteFolder.Revised = 0;
                                        prevNoteFolder.OnRevised = 0;
                                        prevNoteFolder.NotActivated = 0;
                                        foreach (var pro in prevNotes)
                                        {
                                            // The cast to the API note DTO is how RevisionValue is
                                            // read from each listed note.
                                            var npfo = (sync_shared.Services.OpenAPI.v1.NoteDTO)pro;
                                            // RevisionValue maps 1 to NotRevised, 3 to Revised, 2
                                            // to OnRevised and 0 to NotActivated; any other value
                                            // is counted only in NotesCount.
                                            if (npfo.RevisionValue == 1)
                                            {
                                                prevNoteFolder.NotRevised++;
                                            }
                                            if (npfo.RevisionValue == 3)
                                            {
                                                prevNoteFolder.Revised++;
                                            }
                                            if (npfo.RevisionValue == 2)
                                            {
                                                prevNoteFolder.OnRevised++;
                                            }
                                            if (npfo.RevisionValue == 0)
                                            {
                                                prevNoteFolder.NotActivated++;
                                            }
                                        }
                                        // NotesCount is the size of the listed set, whatever each
                                        // note's revision value.
                                        prevNoteFolder.NotesCount = prevNotes.Count();
                                        await _noteFolderService.UpdateAsync(prevNoteFolder.Id, prevNoteFolder);
                                    }
                                }
                            }
                        }
                    }

                    // The target counter is written once with the final position, after all moves.
                    note.PagesCount = notePageCount;
                    await _noteService.UpdateAsync(note.Id, note);

                    return await Task.FromResult(_notePageService.ListOrderedByPageFromParentId(noteId).ToList<sync_shared.Services.OpenAPI.v1.NotePageDTO>());
                }

            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Removes pages from a note by moving them into a new trash note that is cloned from the
        /// source and marked deleted, not by deleting the records. Reminders on removed pages are
        /// deleted. The source note's remaining pages are then renumbered; if none remain, the
        /// source note is deleted and its folder count lowered. A null or empty list, or an unknown
        /// note, returns null.
        /// </summary>
        public async Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> DeletePagesFromNote(IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO> listPages, string noteId)
        {
            try
            {
                // Resolved per call, so the reminder service only has to be registered when pages
                // are deleted.
                var sharedReminderService = _containerService.Resolve<ISharedReminderService>();
                var note = await _noteService.GetByIdAsync(noteId);
                if (listPages == null)
                {
                    return null;
                }
                if (listPages.Count() == 0)
                {
                    return null;
                }
                if (note != null)
                {
                    int notePageCount = note.PagesCount;

                    // build trash note
                    var trashNote = new sync_shared.Domain.Models.Note(note);
                    trashNote.Id = Guid.NewGuid().ToString();
                    trashNote.PagesCount = 0;
                    trashNote.RevisionValue = 0;
                    trashNote.DeletedDate = DateTimeOffset.Now;
                    foreach (var page in listPages)
                    {
                        var notepage = await _notePageService.GetByIdAsync(page.Id);
                        if (notepage != null)
                        {
                            notepage.DeletedDate = DateTimeOffset.Now;
                            // Removed pages are renumbered from 1 inside the trash note in input
                            // order; three removed pages get 1, 2 and 3.
                            notepage.SortOrder = trashNote.PagesCount + 1;
                            notepage.NoteId = trashNote.Id;
                            await _notePageService.UpdateAsync(notepage.Id, notepage);
                            // Only pages that carry an AlertId have a reminder to delete.
                            if (notepage.AlertId != null)
                            {
                                await sharedReminderService.DeleteNotePageReminder(notepage.Id);

                            }

                            notePageCount--;
                            trashNote.PagesCount++;

                        }
                    }

                    // save trash note
                    await _noteService.AddAsync(trashNote);

                    // after delete notepages in prev note
                    var notePages = _notePageService.ListOrderedByPageFromParentId(note.Id);
                    if (notePages != null && notePages.Count() > 0)
                    {
                        int prevNotePageCount = 0;
                        foreach (var pgp in notePages)
                        {
                            pgp.SortOrder = prevNotePageCount + 1;
                            await _notePageService.UpdateAsync(pgp.Id, pgp);
                            prevNotePageCount = prevNotePageCount + 1;
                        }
                        note.PagesCount = prevNotePageCount;
                        await _noteService.UpdateAsync(note.Id, note);
                    }
                    else
                    {
                        // delete prev note (empty)
                        await _noteService.DeleteAsync(note.Id);
                        var noteFolder = await _noteFolderService.GetByIdAsync(note.NoteFolderId);
                        if (noteFolder != null)
                        {
                            noteFolder.NotesCount = noteFolder.NotesCount - 1;
                            await _noteFolderService.UpdateAsync(noteFolder.Id, noteFolder);
                        }

                    }
                    // The page list for the source id is returned in both cases, including after
                    // that note has been deleted.
                    return await Task.FromResult(_notePageService.ListOrderedByPageFromParentId(noteId).ToList<sync_shared.Services.OpenAPI.v1.NotePageDTO>());
                }

            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Reassigns notes to another folder and returns the items whose notes were not found. A
        /// null or empty input, a missing target folder or an exception returns the whole input,
        /// which the caller should read as "nothing moved". Counters are adjusted one note at a
        /// time. Example: a target with NotesCount 4 receiving notes with revision 1 and 3 ends at
        /// 6, with NotRevised and Revised each one higher, and the previous folder loses the same.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> MoveNotes(IEnumerable<HomeItemDTO> listItem, string noteFolderId)
        {
            var errorList = new List<HomeItemDTO>();
            try
            {
                if (listItem == null)
                {
                    return listItem;
                }
                if (listItem.Count() == 0)
                {
                    return listItem;
                }

                // detect prev folder
                var item0 = listItem.FirstOrDefault();
                // The null-conditional operators let a first item that is null or unknown give a
                // null folder id, so no previous folder is adjusted.
                var prefFolderId = (await _noteService.GetByIdAsync(item0?.HomeItemId))?.NoteFolderId;
                var prevNoteFolder = await _noteFolderService.GetByIdAsync(prefFolderId);
                // prevNoteCount is a nullable copy of the previous folder's count, adjusted
                // locally and written back after the loop.
                var prevNoteCount = prevNoteFolder?.NotesCount;

                var noteFolder = await _noteFolderService.GetByIdAsync(noteFolderId);
                if (noteFolder != null)
                {
                    // store folder count
                    int noteCount = noteFolder.NotesCount;

                    foreach (var item in listItem)
                    {
                        var note = await _noteService.GetByIdAsync(item.HomeItemId);

                        if (note != null)
                        {
                            note.NoteFolderId = noteFolderId;
                            await _noteService.UpdateAsync(note.Id, note);
                            // Only notes that are found raise the target count; items that are not
                            // found are collected as errors instead.
                            noteCount++;

                            // update folder revisions status
                            if (note.RevisionValue == 1)
                            {
                                noteFolder.NotRevised++;
                            }
                            if (note.RevisionValue == 3)
                            {
                                noteFolder.Revised++;
                            }
                            if (note.RevisionValue == 2)
                            {
                                noteFolder.OnRevised++;
                            }
                            if (note.RevisionValue == 0)
                            {
                                noteFolder.NotActivated++;
                            }


                            // prev folder
                            if (prevNoteFolder != null)
                            {
                                if (note.RevisionValue == 1)
                                {
                                    prevNoteFolder.NotRevised--;
                                }
                                if (note.RevisionValue == 3)
                                {
                                    prevNoteFolder.Revised--;
                                }
                                if (note.RevisionValue == 2)
                                {
                                    prevNoteFolder.OnRevised--;
                                }
                                if (note.RevisionValue == 0)
                                {
                                    prevNoteFolder.NotActivated--;
                                }
                                prevNoteCount = prevNoteCount - 1;
                            }

                        }
                        else
                        {
                            errorList.Add(item);
                        }

                    }

                    noteFolder.NotesCount = noteCount;
                    await _noteFolderService.UpdateAsync(noteFolder.Id, noteFolder);
                    if(prevNoteFolder!=null)
                    {
                        // Value cannot be null here, because prevNoteCount was taken from this
                        // same non-null folder.
                        prevNoteFolder.NotesCount = prevNoteCount.Value;
                        await _noteFolderService.UpdateAsync(prevNoteFolder.Id, prevNoteFolder);
                    }
                    
                    // analytics
                    if(_containerService.IsRegistered<IAnalyticService>())
                    {
                        _containerService.Resolve<IAnalyticService>().TrackItemMove("Notes");
                    }

                    return errorList;
                }

            }
            catch (Exception ex)
            {
                return listItem;
            }
            return listItem;
        }

        /// <summary>
        /// Overwrites revision status, color, page count and title of each note from the caller's
        /// items, then rebuilds the revision counters of the folder that holds the first item's
        /// note. Returns the items whose notes were not found; a null or empty input, or an
        /// exception, returns the input unchanged.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> UpdateNotes(IEnumerable<HomeItemDTO> listItem)
        {
            var errorList = new List<HomeItemDTO>();
            try
            {
                if (listItem == null)
                {
                    return listItem;
                }
                if (listItem.Count() == 0)
                {
                    return listItem;
                }

                // detect prev folder
                var item0 = listItem.FirstOrDefault();
                var prefFolderId = (await this._noteService.GetByIdAsync(item0?.HomeItemId))?.NoteFolderId;
                var prevNoteFolder = await _noteFolderService.GetByIdAsync(prefFolderId);
                var prevNoteCount = prevNoteFolder?.NotesCount;

                // loop on notes
                foreach (var item in listItem)
                {
                    var dbNote = await this._noteService.GetByIdAsync(item.HomeItemId);

                    if (dbNote != null)
                    {
                        dbNote.RevisionValue = item.RevisionStatus;
                        dbNote.ColorValue = item.ColorValue;
                        // PagesCount is taken from the caller's Count as given, not recalculated
                        // from the stored pages.
                        dbNote.PagesCount = item.Count;
                        dbNote.Title = item.Title;

                        await this._noteService.UpdateAsync(dbNote.Id, dbNote);
                    }
                    else
                    {
                        errorList.Add(item);
                    }

                }

                // Revision values may have changed, so the folder's four counters and NotesCount
                // are recomputed from its note list instead of being adjusted.
                if (prevNoteFolder != null)
                {
                    // update revision status for prev folder
                    var prevNotes = _noteService.ListByParentId(prevNoteFolder.Id);

                    prevNoteFolder.NotRevised = 0;
                    prevNoteFolder.Revised = 0;
                    prevNoteFolder.OnRevised = 0;
                    prevNoteFolder.NotActivated = 0;
                    foreach (var pro in prevNotes)
                    {
                        var npfo = (sync_shared.Services.OpenAPI.v1.NoteDTO)pro;
                        if (npfo.RevisionValue == 1)
                        {
                            prevNoteFolder.NotRevised++;
                        }
                        if (npfo.RevisionValue == 3)
                        {
                            prevNoteFolder.Revised++;
                        }
                        if (npfo.RevisionValue == 2)
                        {
                            prevNoteFolder.OnRevised++;
                        }
                        if (npfo.RevisionValue == 0)
                        {
                            prevNoteFolder.NotActivated++;
                        }
                    }
                    prevNoteFolder.NotesCount = prevNotes.Count();
                    await _noteFolderService.UpdateAsync(prevNoteFolder.Id, prevNoteFolder);

                }

                return errorList;

            }
            catch (Exception ex)
            {
                return listItem;
            }
        }

        /// <summary>
        /// Renames one note and returns true only when it was found and saved. A null item, an
        /// unknown note or an exception gives false.
        /// </summary>
        public async Task<bool> UpdateNoteTitle(HomeItemDTO item, string title)
        {
            try
            {
                if (item != null)
                {
                    var note = await _noteService.GetByIdAsync(item.HomeItemId);
                    if (note != null)
                    {
                        note.Title = title;
                        await _noteService.UpdateAsync(note.Id, note);
                        // Unlike in MoveNotes, the analytics service is resolved here without an
                        // IsRegistered check; if that resolve throws, the new title is already
                        // saved but the method returns false.
                        _containerService.Resolve<IAnalyticService>().TrackItemRename("Notes");
                        return true;
                    }
                    return false;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Soft-deletes each note and all of its pages by stamping a DeletedDate, removes reminders
        /// on pages that carry an AlertId, and then rebuilds the counters of the folder that holds
        /// the first item's note. Returns the items whose notes were not found; a null or empty
        /// input, or an exception, returns the input unchanged.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteNotes(IEnumerable<HomeItemDTO> listItem)
        {
            var errorList = new List<HomeItemDTO>();
            try
            {
                // Resolved before the input is checked, so the reminder service must be registered
                // even when the call gets an empty list.
                var sharedReminderService = _containerService.Resolve<ISharedReminderService>();

                if (listItem == null)
                {
                    return listItem;
                }
                if (listItem.Count() == 0)
                {
                    return listItem;
                }

                // detect prev folder
                var item0 = listItem.FirstOrDefault();
                var prefFolderId = (await this._noteService.GetByIdAsync(item0?.HomeItemId))?.NoteFolderId;
                var prevNoteFolder = await _noteFolderService.GetByIdAsync(prefFolderId);
                var prevNoteCount = prevNoteFolder?.NotesCount;

                // loop on notes
                foreach (var item in listItem)
                {
                    var note = await _noteService.GetByIdAsync(item.HomeItemId);

                    if (note != null)
                    {
                        // soft delete to note and all it's pages
                        var pages = _notePageService.ListOrderedByPageFromParentId(note.Id);
                        if (pages != null)
                        {
                            // loop on note pages and soft delete them
                            foreach (var page in pages)
                            {
                                page.DeletedDate = DateTimeOffset.Now;
                                await _notePageService.UpdateAsync(page.Id, page);
                                if (page.AlertId != null)
                                {
                                    await sharedReminderService.DeleteNotePageReminder(page.Id);

                                }
                            }
                        }

                        note.DeletedDate = DateTimeOffset.Now;
                        // Setting revision 0 means that if the folder recount below still lists
                        // this note, it is counted under NotActivated.
                        note.RevisionValue = 0; // deleted notes are not revised
                        await _noteService.UpdateAsync(note.Id, note);

                    }
                    else
                    {
                        errorList.Add(item);
                    }
                }

                // The folder's counters are rebuilt only after every note has been processed, so a
                // single recount reflects all of the deletions.
                if (prevNoteFolder != null)
                {
                    // update revision status for prev folder
                    var prevNotes = _noteService.ListByParentId(prevNoteFolder.Id);

                    prevNoteFolder.NotRevised = 0;
                    prevNoteFolder.Revised = 0;
                    prevNoteFolder.OnRevised = 0;
                    prevNoteFolder.NotActivated = 0;
                    foreach (var pro in prevNotes)
                    {
                        var npfo = (sync_shared.Services.OpenAPI.v1.NoteDTO)pro;
                        if (npfo.RevisionValue == 1)
                        {
                            prevNoteFolder.NotRevised++;
                        }
                        if (npfo.RevisionValue == 3)
                        {
                            prevNoteFolder.Revised++;
                        }
                        if (npfo.RevisionValue == 2)
                        {
                            prevNoteFolder.OnRevised++;
                        }
                        if (npfo.RevisionValue == 0)
                        {
                            prevNoteFolder.NotActivated++;
                        }
                    }
                    prevNoteFolder.NotesCount = prevNotes.Count();
                    await _noteFolderService.UpdateAsync(prevNoteFolder.Id, prevNoteFolder);


                }

                // An empty error list means every item was found and soft-deleted.
                return errorList;

            }
            catch (Exception ex)
            {
                return listItem;
            }

        }

   
    }
}
