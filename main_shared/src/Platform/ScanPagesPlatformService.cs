/*
 * Imports one scan session into the local store: it reads the session's JSON tags file from a
 * per-session cache folder and sends each document, by its appID, to an import method for notes,
 * journal notes, index cards, diaries, flashcards or memos. Each import method copies the page
 * images into document storage, queues a cloud upload for each image, writes the page and parent
 * records, and sets the three UpdatedFolder fields. After every document the UI is told that pages
 * are ready, and once the session ends the cache folder is deleted and one analytics event is
 * sent. A demo path builds a six-page note from app resources and runs it through a similar
 * import. UpdateHWRDictionnary reads note and folder titles changed since two stored marks and
 * returns only words that this service instance has not returned before.
 */
using DryIoc;
using mobile_handler.Domain.Platform.Handlers;
using mixpanel_shared.Domain.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using http_shared.Domain.Services;
using main_shared.Domain.Models;
using main_shared.Domain.Plateform;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.Models.Attributes;
using main_shared.Platform.Base;
using sync_shared.Domain.Models.Attributes;
using mobile_handler.Domain.Services.Handlers;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using main_shared.ModelsDTO.Attributes;
using main_shared.Platform.HwrDictionnary;
using main_shared.Aggregations;
using mobile_handler.Domain.Models.Attributes;

namespace main_shared.Platform
{
    /// <summary>
    /// Imports a scanned session into the local store. After each import, the UpdatedFolder
    /// properties describe the folder that was last filed into, so that the home screen can show
    /// it.
    /// </summary>
    public class ScanPagesPlatformService : IScanPagesPlatformService
    {
        #region Variables
        /// <summary>
        /// Resolves services on demand. Most services are resolved inside each method at call time
        /// rather than being held in fields.
        /// </summary>
        private readonly IContainer _containerService;
        /// <summary>
        /// Cloud operation queue keyed by blob id: every copied page image gets an Upload entry,
        /// and a replaced image has its old entry removed.
        /// </summary>
        private readonly IFileSyncOperationService _fileSyncOperationService;
        /// <summary>
        /// Copies page images from the cache or from resource bytes into document storage, returns
        /// an empty path when a copy fails, and deletes replaced image files.
        /// </summary>
        private readonly IFileAggregation _fileAggregation;
        private readonly IHttpClientAccount _httpClientAccount;
        private readonly ISharedTranslationService _sharedTranslationService;
        /// <summary>
        /// Finds or creates the agenda and the default colour or named folders that imported items
        /// are filed into.
        /// </summary>
        private readonly IDefaultFolderAggregation _defaultFolderAggregation;
        private readonly Dictionary<string, bool> _hwrDictionnary;
        /// <summary>
        /// Every word UpdateHWRDictionnary has already returned. It is filled only by that method,
        /// is never cleared in this class, and so lives as long as the service instance.
        /// </summary>
        private readonly SortedSet<string> _hwrSortedLexicon;
        #endregion

        #region Publics
        /// <summary>
        /// These three fields are overwritten by each import method at its folder step. After a
        /// session with several documents they describe the last document that reached that step,
        /// and they keep their old values when a session has no tags file or no matching document.
        /// </summary>
        private string _updatedFolderID;
        private string _updatedFolderTitle;
        private HomeItemType _updatedFolderType;

        public string UpdatedFolderID { get { return _updatedFolderID; } }
        public string UpdatedFolderTitle { get { return _updatedFolderTitle; } }
        public HomeItemType UpdatedFolderType { get { return _updatedFolderType; } }
        #endregion
        /// <summary>
        /// Keyed by the integer value of ColorTypeDef and holding a flashcard subfolder id; only
        /// _GetFlashCardSubFolderIdAsync reads and adds to it.
        /// </summary>
        private Dictionary<int, string> flashcardSubFolderColor = new Dictionary<int, string>();

        #region Constructor
        /// <summary>
        /// Resolves the file sync and translation services once for the life of the instance,
        /// creates its own aggregation objects with the same container and account, and starts both
        /// HWR collections empty.
        /// </summary>
        public ScanPagesPlatformService(IContainer containerService, IHttpClientAccount httpClientAccount)
        {
            _containerService = containerService;
            _httpClientAccount = httpClientAccount;
            _fileSyncOperationService = _containerService.Resolve<IFileSyncOperationService>();
            _sharedTranslationService = _containerService.Resolve<ISharedTranslationService>();
            _fileAggregation = new FileAggregation();
            _defaultFolderAggregation = new DefaultFolderAggregation(containerService, httpClientAccount);
            _hwrDictionnary = new Dictionary<string, bool>();
            _hwrSortedLexicon = new SortedSet<string>();
        }
        #endregion

        #region RegisterNewScanPagesInDataStore Methods
        /// <summary>
        /// Joins the date and hour with one space and parses the result strictly as day-month-year
        /// with dashes, then 24-hour hours and minutes, in invariant culture. Any format error,
        /// including a missing part that leaves a malformed string, is swallowed and gives null, so
        /// the caller just skips that event.
        /// </summary>
        private DateTime? _ParseDateAndHour(string startDateString, string hour)
        {
            try
            {
                var combineStartdate = $"{startDateString} {hour}";
                return DateTime.ParseExact(combineStartdate, "dd-MM-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Strict day-month-year parse with dashes in invariant culture; the result has a midnight
        /// time of day, and a malformed or null input gives null instead of an exception.
        /// </summary>
        private DateTime? _ParseDate(string startDateString)
        {
            try
            {
                return DateTime.ParseExact(startDateString, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Memos are not filed into any folder, so the UpdatedFolder fields are reset to a null id
        /// with the title MEMO before the loop. Each page becomes its own MemoPage with no parent
        /// record, and a failed image copy sets the result to false without stopping the remaining
        /// pages. Cancellation is checked only after a page has been saved, so the page being
        /// handled when cancellation arrives is still kept.
        /// </summary>
        private async Task<bool> _ProcessMemoPages(JsonDocument document, string cachefullPath, CancellationToken token)
        {
            var bUpdated = true;
            var memoPageService = _containerService.Resolve<IMemoPageService>();
            _updatedFolderID = null;
            _updatedFolderTitle = "MEMO";
            _updatedFolderType = HomeItemType.MemoFolder;

            foreach (var page in document.pages)
            {
                // One GUID serves as both the record id and the blob image id, so the stored image
                // file and the upload entry are named after the page record.
                var PageId = Guid.NewGuid().ToString();
                var memoPage = new MemoPage()
                {
                    Id = PageId,
                    PaperId = (int)page.paperID,
                    PhoneNumber = "",
                    CreationDate = DateTimeOffset.UtcNow,
                    BlobImageId = PageId,
                    Height = (int)page.height,
                    Width = (int)page.width,
                    DeletedDate = null
                };

                var filename = Path.Combine(cachefullPath, page.filename);
                var fulldocumentpath = _fileAggregation.CopyImageFromCacheToDocument(filename, memoPage.BlobImageId, BlobImageType.Drawing);
                // The upload is queued even when the image copy failed and returned an empty path.
                // In that case only the page record is skipped and the method reports false.
                await _fileSyncOperationService.AddAsync(memoPage.BlobImageId, CloudOperationType.Upload, BlobImageType.Drawing);

                if (!string.IsNullOrEmpty(fulldocumentpath))
                {
                    await memoPageService.AddAsync(memoPage);
                }
                else
                {
                    bUpdated = false;
                }

                //check if token is cancel
                if (token.IsCancellationRequested)
                {
                    break;
                }
            }

            return await Task.FromResult(bUpdated);
        }
        /// <summary>
        /// Replaces the appointments stored for one calendar page inside the page's date range with
        /// the events read from the scan. It returns false only when the event list is null or
        /// empty, and true otherwise, even when every event was skipped. Both callers ignore the
        /// return value.
        /// </summary>
        private async Task<bool> _ProcessAppointments(JsonPage page, string calendarpageid, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var events = page.events;
            if (events == null)
            {
                return false;
            }
            var nbevents = events.Count();
            // An empty event list marks an index page, and the existing appointments are left in
            // place.
            if (nbevents == 0)
            {
                // no events, index page, return
                return false;
            }
            var appointmentService = _containerService.Resolve<IAppointmentService>();

            // update appointment, delete existing and create new one in a specific time range
            var listapointments = appointmentService.ListNotOrderedInDateRange(calendarpageid, startDate, endDate, false);

            // reset
            if (listapointments != null)
            {
                foreach (var appointment in listapointments)
                {
                    await appointmentService.DeleteAsync(appointment.Id);
                }
            }

            foreach (var jsonevent in events)
            {
                var parsedatestart = _ParseDateAndHour(jsonevent.date, jsonevent.hour);
                // The range is parsed as a time of day, so it has to be a valid HH:mm below 24:00.
                // A value such as 24:00 fails to parse, and the event is dropped by the check
                // below.
                var parsedaterange = _ParseDateAndHour(jsonevent.date, jsonevent.range); // store range in JsonEvent.range
                DateTime? parsedataend = null;
                if (parsedatestart != null && parsedaterange != null)
                {
                    // Builds the end time as the range value plus the start's hours and minutes,
                    // so range is a duration written as HH:mm. Example: date 03-05-2024, hour
                    // 09:30, range 01:15 gives an end of 03-05-2024 10:45.
                    var enddate = parsedaterange.GetValueOrDefault().AddHours(parsedatestart.Value.Hour);
                    parsedataend = enddate.AddMinutes(parsedatestart.Value.Minute);
                }

                // An event whose date, hour or range does not parse is skipped silently.
                if (parsedatestart != null && parsedataend != null)
                {
                    // The Left, Right, Bottom and Top values are copied unchanged from the scanned
                    // event and are not checked against the page size.
                    var appointment = new Appointment()
                    {
                        StartDate = parsedatestart.Value,
                        EndDate = parsedataend.Value,
                        CalendarPageId = calendarpageid,
                        Left = jsonevent.left,
                        Right = jsonevent.right,
                        Bottom = jsonevent.bottom,
                        Top = jsonevent.top
                    };

                    await appointmentService.AddAsync(appointment);
                }
            }

            return true;
        }
        /// <summary>
        /// Imports a diary document. Only the first page is used, and it is matched to an agenda
        /// through the calendar, paper id and millesim. A page that is new to the agenda is created
        /// and the agenda's page count goes up by one, while a page that is already stored gets a
        /// fresh image that replaces the old one. Appointments are rewritten in both cases. The
        /// token is not read in this method.
        /// </summary>
        private async Task<bool> _ProcessCalendarPages(JsonDocument document, string cachefullPath, CancellationToken token)
        {
            var bUpdated = true;
            // Stays 0 only if neither branch below runs; both branches set it before
            // SetFirstScanIfNeeded is called.
            var PaperId = 0;
            // ignore when no overwrite expected: an ignored document is no failure, so the
            // session's later documents are still processed
            if (document.overwrite == false)
            {
                return true;
            }

            var agendaService = _containerService.Resolve<IAgendaService>();
            var calendarpageService = _containerService.Resolve<ICalendarPageService>();

            var page = document.pages.FirstOrDefault();
            if (page == null)
            {
                return false;
            }

            // GetByIdAsync may return null for this id, and then the UpdatedFolder id and title
            // both become null while the type is still Agenda.
            var AgendadId = await _defaultFolderAggregation.GetAgendaIdAsync(document.calendar, page.paperID, document.millesim);

            var agenda = await agendaService.GetByIdAsync(AgendadId);
            _updatedFolderID = agenda?.Id;
            _updatedFolderTitle = agenda?.Title;
            _updatedFolderType = HomeItemType.Agenda;

            // The dates are parsed after the UpdatedFolder fields are set, so a false return
            // caused by a bad date still leaves those fields pointing at the agenda.
            var startDate = _ParseDate(page.startdate);
            var endDate = _ParseDate(page.enddate);
            if (startDate == null || endDate == null)
            {
                return false;
            }

            // A diary page is matched on agenda plus printed pageID. A rescan replaces the stored
            // page image and its appointments instead of adding a duplicate page.
            var calendarpage = await calendarpageService.GetByPageIdAsync(AgendadId, (int)page.pageID);
            if (calendarpage == null)
            {
                // create it
                var PageId = Guid.NewGuid().ToString();
                PaperId = (int)page.paperID;
                var newpage = new CalendarPage()
                {
                    Id = PageId,
                    PaperId = (int)page.paperID,
                    PageId = (int)page.pageID,
                    PageMonth = startDate.Value.Month,
                    CreationDate = DateTimeOffset.UtcNow,
                    StartDateRange = startDate.Value,
                    EndDateRange = endDate.Value,
                    CalendarId = AgendadId,
                    BlobImageId = PageId,
                    Height = (int)page.height,
                    Width = (int)page.width,
                    LandscapeMode = document.landscape,
                    DeletedDate = null
                };

                var filename = Path.Combine(cachefullPath, page.filename);
                // The image is copied under the new page's blob id, and the upload is queued
                // before it is known whether the copy worked.
                var fulldocumentpath = _fileAggregation.CopyImageFromCacheToDocument(filename, newpage.BlobImageId, BlobImageType.Drawing);
                await _fileSyncOperationService.AddAsync(newpage.BlobImageId, CloudOperationType.Upload, BlobImageType.Drawing);

                if (!string.IsNullOrEmpty(fulldocumentpath))
                {
                    await calendarpageService.AddAsync(newpage);
                }
                else
                {
                    bUpdated = false;
                }

                // update count for agenda
                var agendaitem = await agendaService.GetByIdAsync(AgendadId);
                if (agendaitem != null)
                {
                    agendaitem.PagesCount++;
                }
                // UpdateAsync runs even when agendaitem is null, in which case a null item is
                // passed.
                await agendaService.UpdateAsync(AgendadId, agendaitem);

                // Appointments are attached to the new page's id and are written even when its
                // image copy failed.
                await _ProcessAppointments(page, PageId, startDate.Value, endDate.Value);
            }
            else
            {
                // For an existing page the paper id comes from the stored record, not from the
                // scanned page.
                PaperId = calendarpage.PaperId;

                // clone the image & update the blob id
                var oldBlobImageId = calendarpage.BlobImageId;

                // A new blob id lets the new image be written next to the old one. The old file
                // and its queued upload are removed only after the copy succeeds, and on failure
                // UpdateAsync is skipped, so the stored record keeps the old blob id.
                calendarpage.BlobImageId = Guid.NewGuid().ToString();
                // Clearing DeletedDate brings back a page the user had deleted; the change is
                // saved only on the success path below.
                calendarpage.DeletedDate = null;

                var filename = Path.Combine(cachefullPath, page.filename);
                var fulldocumentpath = _fileAggregation.CopyImageFromCacheToDocument(filename, calendarpage.BlobImageId, BlobImageType.Drawing);
                await _fileSyncOperationService.AddAsync(calendarpage.BlobImageId, CloudOperationType.Upload, BlobImageType.Drawing);

                if (!string.IsNullOrEmpty(fulldocumentpath))
                {
                    await _fileSyncOperationService.RemoveAsync(oldBlobImageId);
                    _fileAggregation.DeleteFileFromDocument(oldBlobImageId, BlobImageType.Drawing);
                    await calendarpageService.UpdateAsync(calendarpage.Id, calendarpage);
                }
                else
                {
                    bUpdated = false;
                }

                // Appointments are rewritten here even when the image copy failed.
                await _ProcessAppointments(page, calendarpage.Id, startDate.Value, endDate.Value);
            }
            // Runs for both the new-page and existing-page branches and receives the paper id
            // chosen by whichever branch ran.
            await _containerService.Resolve<ISharedUserProfileService>().SetFirstScanIfNeeded(PaperId);
            return await Task.FromResult(bUpdated);
        }
        /// <summary>
        /// Imports one flashcard made of all the pages of a document. With classification on, the
        /// card is filed into a per-colour subfolder below the colour's parent folder, and that
        /// call also sets the UpdatedFolder fields. With classification off, the card gets no
        /// folder and the home screen is pointed at the unfiled folder. The parent FlashCard record
        /// is saved after the page loop, once the page count is known.
        /// </summary>
        private async Task<bool> _ProcessFlashCardPages(JsonDocument document, string cachefullPath, CancellationToken token)
        {
            var bUpdated = true;
            var userProfileService = _containerService.Resolve<ISharedUserProfileService>();
            var flashcardService = _containerService.Resolve<IFlashCardService>();
            var flashcardPageService = _containerService.Resolve<IFlashCardPageService>();
            var folderService = _containerService.Resolve<IFlashCardFolderService>();

            // A null colorID falls back to 0, and any value above 14 maps to ColorNone. The same
            // clamp is repeated in the card, note and demo note imports.
            var color = (ColorTypeDef)(document.colorID != null ? document.colorID : 0);
            if ((int)color > 14)
            {
                color = ColorTypeDef.ColorNone;
            }

            string destinationFolderId = null;
            if (userProfileService.FlashcardsClassificationEnabled)
            {
                var parentdestinationFolderId = await _defaultFolderAggregation.GetFlashCardFolderIdAsync(color);
                destinationFolderId = await _GetFlashCardSubFolderIdAsync(color, document.appID, document.folderID, document.folder, parentdestinationFolderId);
            }
            else
            {
                // destinationFolderId is still null at this point, so UpdatedFolderID becomes
                // null.
                _updatedFolderID = destinationFolderId;
                _updatedFolderTitle = null;
                _updatedFolderType = HomeItemType.UnfiledFolder;
            }

            // prepare parent for flashcard
            var FlashCardId = Guid.NewGuid().ToString();
            // FlashCardFolderId is null when classification is off, which leaves the card unfiled.
            var flashcard = new FlashCard()
            {
                Id = FlashCardId,
                CreationDate = DateTimeOffset.UtcNow,
                FlashCardFolderId = destinationFolderId,
                ColorValue = (int)color,
                RevisionValue = 0,
                DeletedDate = null
            };

            // Index is 1-based and the parity of Index decides the side. Example: a three-page
            // document gives IsBack values of false, true and false, meaning front, back, front.
            short Index = 1;
            int PaperID = 0;
            foreach (var page in document.pages)
            {
                var PageId = Guid.NewGuid().ToString();
                PaperID = (int)page.paperID;
                var flashcardPage = new FlashCardPage()
                {
                    Id = PageId,
                    IsBack = ((Index % 2) == 0),
                    PaperId = (int)page.paperID,
                    PageId = (int)page.pageID,
                    CreationDate = DateTimeOffset.UtcNow,
                    FlashCardId = FlashCardId,
                    BlobImageId = PageId,
                    Height = (int)page.height,
                    Width = (int)page.width,
                    LandscapeMode = document.landscape,
                    DeletedDate = null
                };

                var filename = Path.Combine(cachefullPath, page.filename);
                var fulldocumentpath = _fileAggregation.CopyImageFromCacheToDocument(filename, flashcardPage.BlobImageId, BlobImageType.Drawing);
                await _fileSyncOperationService.AddAsync(flashcardPage.BlobImageId, CloudOperationType.Upload, BlobImageType.Drawing);

                if (!string.IsNullOrEmpty(fulldocumentpath))
                {
                    await flashcardPageService.AddAsync(flashcardPage);
                }
                else
                {
                    bUpdated = false;
                }

                //check if token is cancel
                if (token.IsCancellationRequested)
                {
                    break;
                }
                Index++;
            }

            // Index starts at 1 and is not incremented on the page where cancellation breaks, so
            // the count includes that page. Example: a break on the 2nd page leaves Index at 2 and
            // gives a count of 1, one less than the pages already saved.
            flashcard.PagesCount = (short)(Index - 1);
            // With an empty page list the loop never runs, Index stays 1, and a flashcard with
            // PagesCount 0 is still added.
            await flashcardService.AddAsync(flashcard);

            // PaperID holds the paper id of the last page handled, or 0 when the document has no
            // pages.
            await userProfileService.SetFirstScanIfNeeded(PaperID);

            return await Task.FromResult(bUpdated);
        }
        /// <summary>
        /// Imports one index card made of all the pages of a document, in order. It is filed into
        /// the colour's default card folder when card classification is on, and gets no folder
        /// otherwise. The title is always the default card name. The page count, cancellation and
        /// failure rules match those of the note import.
        /// </summary>
        private async Task<bool> _ProcessCardPages(JsonDocument document, string cachefullPath, CancellationToken token)
        {
            var bUpdated = true;
            var cardService = _containerService.Resolve<ICardService>();
            var cardPageService = _containerService.Resolve<ICardPageService>();

            var color = (ColorTypeDef)(document.colorID != null ? document.colorID : 0);
            if ((int)color > 14)
            {
                color = ColorTypeDef.ColorNone;
            }

            string destinationFolderId = null;
            if (_containerService.Resolve<ISharedUserProfileService>().CardsClassificationEnabled)
            {
                destinationFolderId = await _defaultFolderAggregation.GetCardFolderIdAsync(color);
            }

            // update parameter
            var folderService = _containerService.Resolve<ICardFolderService>();
            // With classification off, the folder is looked up with a null id, and the
            // UpdatedFolder id and title come from whatever that returns, passed through the
            // null-conditional operator.
            var cardFolder = await folderService.GetByIdAsync(destinationFolderId);
            _updatedFolderID = cardFolder?.Id;
            _updatedFolderTitle = cardFolder?.Title;
            _updatedFolderType = HomeItemType.CardFolder;

            var cardTitle = _sharedTranslationService.DefaultCardnameText;

            var CardId = Guid.NewGuid().ToString();
            var card = new Card()
            {
                Id = CardId,
                Title = cardTitle,
                CreationDate = DateTimeOffset.UtcNow,
                CardFolderId = destinationFolderId,
                ColorValue = (int)color,
                RevisionValue = 0,
                DeletedDate = null
            };

            // SortOrder is the page's 1-based position in the scanned document, so pages keep
            // their scan order.
            short Index = 1;
            int PaperID = 0;
            foreach (var page in document.pages)
            {
                var PageId = Guid.NewGuid().ToString();
                PaperID = (int)page.paperID;
                var cardPage = new CardPage()
                {
                    Id = PageId,
                    SortOrder = Index,
                    PaperId = (int)page.paperID,
                    PageId = (int)page.pageID,
                    CreationDate = DateTimeOffset.UtcNow,
                    CardId = CardId,
                    BlobImageId = PageId,
                    Height = (int)page.height,
                    Width = (int)page.width,
                    LandscapeMode = document.landscape,
                    DeletedDate = null
                };

                var filename = Path.Combine(cachefullPath, page.filename);
                var fulldocumentpath = _fileAggregation.CopyImageFromCacheToDocument(filename, cardPage.BlobImageId, BlobImageType.Drawing);
                await _fileSyncOperationService.AddAsync(cardPage.BlobImageId, CloudOperationType.Upload, BlobImageType.Drawing);

                if (!string.IsNullOrEmpty(fulldocumentpath))
                {
                    await cardPageService.AddAsync(cardPage);
                }
                else
                {
                    bUpdated = false;
                }

                //check if token is cancel
                if (token.IsCancellationRequested)
                {
                    break;
                }
                Index++;
            }
            // Counts pages the same way as the flashcard import, including the page on which
            // cancellation broke the loop.
            card.PagesCount = (short)(Index - 1);
            await cardService.AddAsync(card);
            await _containerService.Resolve<ISharedUserProfileService>().SetFirstScanIfNeeded(PaperID);
            return await Task.FromResult(bUpdated);
        }
        /// <summary>
        /// Returns the integer mean of the word scores, with fractions truncated. An empty list
        /// returns 0 instead of dividing by zero.
        /// </summary>
        private int _OCRTitleScore(List<JsonWordOCR> ocrTitle)
        {
            var scoreTitleOCR = 0;
            foreach (var ocr in ocrTitle)
            {
                // The scores are added up in an int. The only caller checks that ocrTitle is not
                // null before calling this method.
                scoreTitleOCR += ocr.score;
            }
            if (ocrTitle.Count() > 0)
            {
                scoreTitleOCR /= ocrTitle.Count();
            }
            return scoreTitleOCR;
        }
        /// <summary>
        /// Imports one note made of all the pages of a document. With note classification on, it
        /// files the note into the colour's default folder or into a named folder. The title is
        /// chosen from titleID as follows: 0 and unknown ids get the default name, 999 keeps the
        /// scanned title only when OCR is confident, and 100 to 202 swaps a keyword for the folder
        /// name. Pages get ascending SortOrder values, and the note itself is saved after the loop.
        /// </summary>
        private async Task<bool> _ProcessNotePages(JsonDocument document, string cachefullPath, CancellationToken token)
        {
            var bUpdated = true;

            var noteService = _containerService.Resolve<INoteService>();
            var notePageService = _containerService.Resolve<INotePageService>();
            var platform = _containerService.Resolve<IMobilePlatformHandler>();

            var color = (ColorTypeDef)(document.colorID != null ? document.colorID : 0);
            if ((int)color > 14)
            {
                color = ColorTypeDef.ColorNone;
            }

            string FolderId = null;
            if (_containerService.Resolve<ISharedUserProfileService>().NotesClassificationEnabled)
            {
                // folderID 0 means no named folder on the page, so the note is filed in the
                // default folder for its colour.
                if (document.folderID == 0)
                {
                    FolderId = await _defaultFolderAggregation.GetNoteFolderIdAsync(color);
                }
                else
                {
                    FolderId = await _defaultFolderAggregation.GetNamedNoteFolderIdAsync(document.folder, document.folderID);
                }
            }

            // update parameter
            var folderService = _containerService.Resolve<INoteFolderService>();
            var noteFolder = await folderService.GetByIdAsync(FolderId);
            _updatedFolderID = noteFolder?.Id;
            _updatedFolderTitle = noteFolder?.Title;
            _updatedFolderType = HomeItemType.NoteFolder;

            // The title starts as the scanned text, and the titleID checks below may replace it.
            var docnote = document.title;

            // Note: TitleID 0 = Basic
            if (document.titleID == 0)
            {
                docnote = _sharedTranslationService.DefaultNotenameText;
            }

            // TitleID = Custom
            if (document.titleID == 999 && document.ocrTitle != null)
            {
                var scoreTitleOCR = _OCRTitleScore(document.ocrTitle);
                // A custom title is kept only when the mean OCR word score reaches 85 and the
                // title is not "?". Example: scores 90, 80 and 88 sum to 258, which
                // integer-divides by 3 to 86, so the title is kept.
                if (scoreTitleOCR < 85 || document.title == "?")
                {
                    docnote = _sharedTranslationService.DefaultNotenameText;
                }
            }
            else if (document.titleID >= 100 && document.titleID <= 202)
            {
                // Journal Notepad: Get special keyword with ID
                var notetitle = await _containerService.Resolve<ISharedTranslationService>().GetSpecialNoteNameFromId(document.titleID.Value);
                // Replaces the special keyword in the title with the folder name. noteFolder is
                // null when classification is off or the folder is not found, and the title is
                // then kept as scanned.
                if (noteFolder != null)
                {
                    // Replace substitutes every occurrence of the keyword, and a title that does
                    // not contain the keyword stays unchanged.
                    docnote = docnote.Replace(notetitle, noteFolder.Title);
                }
            }
            else
            {
                // Other cases
                docnote = _sharedTranslationService.DefaultNotenameText;
            }

            // create it
            var NoteId = Guid.NewGuid().ToString();
            var note = new Note()
            {
                Id = NoteId,
                Title = docnote,
                CreationDate = DateTimeOffset.UtcNow,
                NoteFolderId = FolderId,
                ColorValue = (int)color,
                RevisionValue = 0,
                DeletedDate = null
            };

            short Index = 1;
            int PaperID = 0;
            foreach (var page in document.pages)
            {
                var PageId = Guid.NewGuid().ToString();
                PaperID = (int)page.paperID;
                var notePage = new NotePage()
                {
                    Id = PageId,
                    SortOrder = Index,
                    PaperId = (int)page.paperID,
                    PageId = (int)page.pageID,
                    CreationDate = DateTimeOffset.UtcNow,
                    NoteId = NoteId,
                    BlobImageId = PageId,
                    Height = (int)page.height,
                    Width = (int)page.width,
                    LandscapeMode = document.landscape,
                    DeletedDate = null
                };

                var filename = Path.Combine(cachefullPath, page.filename);
                var fulldocumentpath = _fileAggregation.CopyImageFromCacheToDocument(filename, notePage.BlobImageId, BlobImageType.Drawing);
                await _fileSyncOperationService.AddAsync(notePage.BlobImageId, CloudOperationType.Upload, BlobImageType.Drawing);

                if (!string.IsNullOrEmpty(fulldocumentpath))
                {
                    await notePageService.AddAsync(notePage);
                }
                else
                {
                    bUpdated = false;
                }


                //check if token is cancel
                if (token.IsCancellationRequested)
                {
                    break;
                }
                Index++;
            }

            // Counts pages the same way as the flashcard and card imports.
            note.PagesCount = (short)(Index - 1);
            await noteService.AddAsync(note);
            await _containerService.Resolve<ISharedUserProfileService>().SetFirstScanIfNeeded(PaperID);
            return await Task.FromResult(bUpdated);
        }
        /// <summary>
        /// Imports the demo note. Unlike _ProcessNotePages, it files the note into a folder
        /// whatever the classification setting is, reads each page image from the app's resource
        /// files through the platform handler rather than from the cache path, always uses the demo
        /// note name as the title, and does not call SetFirstScanIfNeeded.
        /// </summary>
        private async Task<bool> _ProcessDemoNotePages(JsonDocument document, string cachefullPath, CancellationToken token)
        {
            var bUpdated = true;

            var noteService = _containerService.Resolve<INoteService>();
            var notePageService = _containerService.Resolve<INotePageService>();
            var platform = _containerService.Resolve<IMobilePlatformHandler>();

            var color = (ColorTypeDef)(document.colorID != null ? document.colorID : 0);
            if ((int)color > 14)
            {
                color = ColorTypeDef.ColorNone;
            }

            string FolderId = null;
            _containerService.Resolve<ISharedUserProfileService>();
            // The demo document is built with folderID 0, so this call goes to the colour's
            // default note folder.
            if (document.folderID == 0)
            {
                FolderId = await _defaultFolderAggregation.GetNoteFolderIdAsync(color);
            }
            else
            {
                FolderId = await _defaultFolderAggregation.GetNamedNoteFolderIdAsync(document.folder, document.folderID);
            }

            // update parameter
            var folderService = _containerService.Resolve<INoteFolderService>();
            var noteFolder = await folderService.GetByIdAsync(FolderId);
            _updatedFolderID = noteFolder?.Id;
            _updatedFolderTitle = noteFolder?.Title;
            _updatedFolderType = HomeItemType.NoteFolder;

            var docnote = document.title;
            // The title always comes from the demo name text, whatever document.title holds.
            docnote = _sharedTranslationService.DefaultDemoNotenameText;

            // create it
            var NoteId = Guid.NewGuid().ToString();
            var note = new Note()
            {
                Id = NoteId,
                Title = docnote,
                CreationDate = DateTimeOffset.UtcNow,
                NoteFolderId = FolderId,
                ColorValue = (int)color,
                RevisionValue = 0,
                DeletedDate = null
            };

            short Index = 1;
            foreach (var page in document.pages)
            {
                var PageId = Guid.NewGuid().ToString();
                var PaperID = (int)page.paperID;
                var notePage = new NotePage()
                {
                    Id = PageId,
                    SortOrder = Index,
                    PaperId = (int)page.paperID,
                    PageId = (int)page.pageID,
                    CreationDate = DateTimeOffset.UtcNow,
                    NoteId = NoteId,
                    BlobImageId = PageId,
                    Height = (int)page.height,
                    Width = (int)page.width,
                    LandscapeMode = document.landscape,
                    DeletedDate = null
                };

                // The resource bytes are looked up by the page's file name and written under the
                // page's blob id. Unlike the cache copies, this call is given no BlobImageType.
                var fulldocumentpath = _fileAggregation.CopyImageFromRessourceToDocument(platform.GetByteOfRessourceFile(page.filename), notePage.BlobImageId);
                await _fileSyncOperationService.AddAsync(notePage.BlobImageId, CloudOperationType.Upload, BlobImageType.Drawing);

                if (!string.IsNullOrEmpty(fulldocumentpath))
                {
                    await notePageService.AddAsync(notePage);
                }
                else
                {
                    bUpdated = false;
                }


                //check if token is cancel
                if (token.IsCancellationRequested)
                {
                    break;
                }
                Index++;
            }

            note.PagesCount = (short)(Index - 1);
            await noteService.AddAsync(note);
            return await Task.FromResult(bUpdated);
        }
        /// <summary>
        /// Imports a page from the journal folder, and does so only when the document is marked to
        /// overwrite. If the printed page and paper ids already belong to a note in the journal
        /// folder, the page image is replaced in place and the note and page keep their ids.
        /// Otherwise a one-page note is created and the folder's note count goes up by one. Only
        /// the first page of the document is read, and the token is not used.
        /// </summary>
        private async Task<bool> _ProcessJournalNotePages(JsonDocument document, string cachefullPath, CancellationToken token)
        {
            var bUpdated = true;

            // ignore when no overwrite expected: an ignored document is no failure, so the
            // session's later documents are still processed
            if (document.overwrite == false)
            {
                return true;
            }

            var noteService = _containerService.Resolve<INoteService>();
            var notePageService = _containerService.Resolve<INotePageService>();

            // get Journal folder
            var JournalNoteFolderId = await _defaultFolderAggregation.GetNamedNoteFolderIdAsync(document.folder, document.folderID, false);

            // A journal document holds one page, and only the first page is used.
            var page = document.pages.FirstOrDefault();
            if (page == null)
            {
                return false;
            }
            // The same printed page and paper ids can exist in several notes, so the first one
            // that belongs to the journal folder is chosen.
            var notepagelist = notePageService.ListByPageAndPaperIds((int)page.pageID, (int)page.paperID);
            Note noteWithPageId = null;
            NotePage notePageWithPageId = null;
            foreach (var notepagewithId in notepagelist)
            {
                // A non-null result is taken to mean that this note lies in the journal folder.
                // The loop stops at the first such match, and if no page matches, a new note is
                // made.
                noteWithPageId = await noteService.GetByNoteIdAsync(JournalNoteFolderId, notepagewithId.NoteId);
                if (noteWithPageId != null)
                {
                    notePageWithPageId = notepagewithId;
                    break;
                }
            }

            // The journal title is used as scanned, without the default-name or OCR rules of the
            // ordinary note import.
            var docnote = document.title;
            var PaperID = 0;
            if (noteWithPageId == null)
            {
                // prepare parent
                var NoteId = Guid.NewGuid().ToString();
                // colorID is stored as given, without the 0 to 14 clamp used by the other imports.
                var note = new Note()
                {
                    Id = NoteId,
                    Title = docnote,
                    CreationDate = DateTimeOffset.UtcNow,
                    NoteFolderId = JournalNoteFolderId,
                    ColorValue = document.colorID,
                    RevisionValue = 0,
                    DeletedDate = null
                };

                // create it
                var PageId = Guid.NewGuid().ToString();
                PaperID = (int)page.paperID;
                var notePage = new NotePage()
                {
                    Id = PageId,
                    SortOrder = 1,
                    PaperId = (int)page.paperID,
                    PageId = (int)page.pageID,
                    CreationDate = DateTimeOffset.UtcNow,
                    NoteId = NoteId,
                    BlobImageId = PageId,
                    Height = (int)page.height,
                    Width = (int)page.width,
                    LandscapeMode = document.landscape,
                    DeletedDate = null
                };

                var filename = Path.Combine(cachefullPath, page.filename);
                var fulldocumentpath = _fileAggregation.CopyImageFromCacheToDocument(filename, notePage.BlobImageId, BlobImageType.Drawing);
                await _fileSyncOperationService.AddAsync(notePage.BlobImageId, CloudOperationType.Upload, BlobImageType.Drawing);

                if (!string.IsNullOrEmpty(fulldocumentpath))
                {
                    await notePageService.AddAsync(notePage);
                }
                else
                {
                    bUpdated = false;
                }

                // A journal note always holds exactly one page here, whether or not the page
                // record was added.
                note.PagesCount = 1;
                await noteService.AddAsync(note);

                // update parameter
                var notefolderService = _containerService.Resolve<INoteFolderService>();
                var notefolder = await notefolderService.GetByIdAsync(JournalNoteFolderId);
                _updatedFolderID = notefolder?.Id;
                _updatedFolderTitle = notefolder?.Title;
                _updatedFolderType = HomeItemType.NoteFolder;
                if (notefolder != null)
                {
                    // NotesCount rises only when a new journal note is created; replacing the
                    // image of an existing page leaves it unchanged.
                    notefolder.NotesCount++;
                }
                await notefolderService.UpdateAsync(JournalNoteFolderId, notefolder);
            }
            else
            {
                // For an existing page the paper id comes from the stored page record.
                PaperID = notePageWithPageId.PaperId;

                // clone the image & update the blob id
                var oldBlobImageId = notePageWithPageId.BlobImageId;

                // Clearing DeletedDate on the note and the page restores a journal entry the user
                // had deleted. Both changes are saved only when the image copy succeeds.
                noteWithPageId.DeletedDate = null;
                // The page gets a new blob id, so the image file and upload entry are fresh, while
                // the note and page records keep their ids.
                notePageWithPageId.BlobImageId = Guid.NewGuid().ToString();
                notePageWithPageId.DeletedDate = null;

                // clean Cloud record if not uploaded
                await _fileSyncOperationService.RemoveAsync(notePageWithPageId.BlobImageId);

                var filename = Path.Combine(cachefullPath, page.filename);
                var fulldocumentpath = _fileAggregation.CopyImageFromCacheToDocument(filename, notePageWithPageId.BlobImageId, BlobImageType.Drawing);
                await _fileSyncOperationService.AddAsync(notePageWithPageId.BlobImageId, CloudOperationType.Upload, BlobImageType.Drawing);

                if (!string.IsNullOrEmpty(fulldocumentpath))
                {
                    // The old upload entry and image file are removed only after the new image is
                    // in place, so a failed copy leaves the stored page and its old image
                    // untouched.
                    await _fileSyncOperationService.RemoveAsync(oldBlobImageId);
                    _fileAggregation.DeleteFileFromDocument(oldBlobImageId, BlobImageType.Drawing);
                    await notePageService.UpdateAsync(notePageWithPageId.Id, notePageWithPageId);
                    // The note is saved as well so that its cleared DeletedDate is stored.
                    await noteService.UpdateAsync(noteWithPageId.Id, noteWithPageId);
                }
                else
                {
                    bUpdated = false;
                }
            }
            await _containerService.Resolve<ISharedUserProfileService>().SetFirstScanIfNeeded(PaperID);
            return await Task.FromResult(bUpdated);
        }
        /// <summary>
        /// Runs one whole session. It locates the session's cache folder, parses the tags file,
        /// imports each document by appID, and announces each successful document to the UI. It
        /// stops after the document during which cancellation was requested. It then deletes the
        /// cache folder whether or not the tags file existed or parsed, and sends one analytics
        /// event. Any exception in these steps is caught and turns the result into false.
        /// </summary>
        public async Task<bool> RegisterNewScanPagesInDataStore(int session, string fullpathtmp, CancellationToken token)
        {
            var bUpdated = true;

            try
            {
                var appFormsViewHandler = _containerService.Resolve<IAppFormsViewHandler>();

                // Holds the label of the last document type seen, and is still empty when no
                // document matched a known appID; it is sent with the analytics event.
                string scantype = "";
                // The session cache folder is named "cache" followed by the session number,
                // directly under fullpathtmp.
                var cachefullPath = Path.Combine(fullpathtmp, string.Format("{0}{1}", "cache", session));
                var jsonfilename = Path.Combine(cachefullPath, "oxfordtags.json");
                // The colour-to-subfolder map is emptied so that flashcards in this session do not
                // reuse subfolders created in an earlier session.
                flashcardSubFolderColor.Clear();


                if (File.Exists(jsonfilename))
                {
                    var parser = new JsonDocumentParser();
                    // When parsing fails, nothing is imported, but the cache is still deleted and
                    // analytics are still sent below.
                    if (parser.ParserJsonSession(session, jsonfilename))
                    {
                        var jsonsession = parser.JSONSession;
                        foreach (var document in jsonsession.documents)
                        {
                            // select by appid
                            var appid = document.appID;

                            switch (appid)
                            {
                                case JsonAppIDType.APPID_NOTES:
                                    {
                                        scantype = "Notes";
                                        // Notes from the "MY JOURNAL" folder replace an existing
                                        // journal page in place, while every other note becomes a
                                        // new note.
                                        if (document.folder == "MY JOURNAL")
                                        {
                                            // Once a document fails, bUpdated stays false, and the
                                            // later documents in the session are neither processed
                                            // nor announced.
                                            if (bUpdated)
                                            {
                                                bUpdated = await _ProcessJournalNotePages(document, cachefullPath, token);
                                            }
                                        }
                                        else
                                        {
                                            if (bUpdated)
                                            {
                                                bUpdated = await _ProcessNotePages(document, cachefullPath, token);
                                            }
                                        }
                                        if (bUpdated)
                                        {
                                            // The UI is told after each successful document, so a
                                            // session with several documents can trigger several
                                            // calls.
                                            await appFormsViewHandler.ScanPagesReadyInDataStore(MobileHomeItemType.NoteFolder, token);
                                        }
                                    }
                                    break;
                                case JsonAppIDType.APPID_CARDS:
                                    {
                                        scantype = "Index Cards";
                                        if (bUpdated)
                                        {
                                            bUpdated = await _ProcessCardPages(document, cachefullPath, token);
                                        }
                                        if (bUpdated)
                                        {
                                            await appFormsViewHandler.ScanPagesReadyInDataStore(MobileHomeItemType.CardFolder, token);
                                        }
                                    }
                                    break;
                                case JsonAppIDType.APPID_CALENDAR:
                                    {
                                        scantype = "Diaries";
                                        if (bUpdated)
                                        {
                                            bUpdated = await _ProcessCalendarPages(document, cachefullPath, token);
                                        }
                                        if (bUpdated)
                                        {
                                            await appFormsViewHandler.ScanPagesReadyInDataStore(MobileHomeItemType.Agenda, token);
                                        }
                                    }
                                    break;
                                // APPID_FLASH and APPID_FLASHBOOK run the same import. The appID
                                // matters only inside _GetFlashCardSubFolderIdAsync, where a
                                // flashbook with folderID 999 names its subfolder from the
                                // handwritten folder text.
                                case JsonAppIDType.APPID_FLASH:
                                    {
                                        scantype = "Flashcards";
                                        if (bUpdated)
                                        {
                                            bUpdated = await _ProcessFlashCardPages(document, cachefullPath, token);
                                        }
                                        if (bUpdated)
                                        {
                                            await appFormsViewHandler.ScanPagesReadyInDataStore(MobileHomeItemType.FlashCardFolder, token);
                                        }
                                    }
                                    break;
                                case JsonAppIDType.APPID_FLASHBOOK:
                                    {
                                        scantype = "Flashcards";
                                        if (bUpdated)
                                        {
                                            bUpdated = await _ProcessFlashCardPages(document, cachefullPath, token);
                                        }
                                        if (bUpdated)
                                        {
                                            await appFormsViewHandler.ScanPagesReadyInDataStore(MobileHomeItemType.FlashCardFolder, token);
                                        }
                                    }
                                    break;
                                case JsonAppIDType.APPID_MEMOS:
                                    {
                                        scantype = "Memos";
                                        if (bUpdated)
                                        {
                                            bUpdated = await _ProcessMemoPages(document, cachefullPath, token);
                                        }
                                        if (bUpdated)
                                        {
                                            await appFormsViewHandler.ScanPagesReadyInDataStore(MobileHomeItemType.MemoFolder, token);
                                        }
                                    }
                                    break;
                                // Any other appID, APPID_NONE included, is ignored and leaves both
                                // bUpdated and scantype unchanged.
                                default:
                                    break;
                            }
                            // check if need to stop scan process (cancelled)
                            if (token.IsCancellationRequested)
                            {
                                break;
                            }
                        }
                    }
                }

                var deletedfiles = 0;
                // The cache is removed whether or not the documents imported successfully, and an
                // IO error here is caught and gives a false result.
                if (Directory.Exists(cachefullPath))
                {
                    //delete local cache file if exists - better and light
                    var files = Directory.EnumerateFiles(cachefullPath, "*.*", SearchOption.TopDirectoryOnly);
                    // Counts every file in the cache folder minus one, since one of them is the
                    // oxfordtags.json session file and the rest are page images; an empty folder
                    // gives -1.
                    deletedfiles = files.Count() - 1;
                    foreach (var path in files)
                    {
                        File.Delete(path);
                    }
                    // Directory.Delete without recursion needs an empty folder, and only top-level
                    // files were deleted above.
                    Directory.Delete(cachefullPath);
                }

                var _analyticService = _containerService.Resolve<IAnalyticService>();
                // One event per session, carrying the last document type and the file count worked
                // out above.
                _analyticService.TrackScanComplete(scantype, deletedfiles);

                // The method returns true after a run with no exception, even when some document
                // failed. Only a thrown exception yields false.
                bUpdated = true;
            }
            catch (Exception)
            {
                bUpdated = false;
            }

            return await Task.FromResult(bUpdated);
        }

        /// <summary>
        /// Creates the demo content. It picks an image file name prefix from the app language,
        /// builds a six-page document in memory, and imports it as a note through the demo import.
        /// On success it tells the UI that the note folder is ready. The result is true when no
        /// exception is raised.
        /// </summary>
        public async Task<bool> RegisterNewDemoScanPagesInDataStore(CancellationToken token)
        {
            var bUpdated = true;

            try
            {
                var appFormsViewHandler = _containerService.Resolve<IAppFormsViewHandler>();
                var platform = _containerService.Resolve<IMobilePlatformHandler>();

                var currentAppLanguage = await _sharedTranslationService.GetLanguageAsync();
                // ToUpper throws when the language is null, so the null case in the check below is
                // never reached; the exception is caught and the method returns false.
                currentAppLanguage = currentAppLanguage.ToUpper();

                // fallback for en
                string fileNameTemplate;
                // English, or an unknown language, uses the bare template, giving names like
                // "Welcome-notes-1.png". Other languages append their upper-cased code.
                if (string.IsNullOrEmpty(currentAppLanguage) || currentAppLanguage == "EN")
                {
                    fileNameTemplate = "Welcome-notes-";
                }
                else
                {
                    fileNameTemplate = "Welcome-notes-" + currentAppLanguage;
                }

                var jsonPages = GetListDemoNoteJsonPages(fileNameTemplate);
                // The demo document has appID NONE, colour 0 and folderID 0, so the demo import
                // files it into the default note folder for colour 0.
                var jsonDocument = GetDemoNoteDocument(jsonPages);
                var jsonSession = GetDemoNoteJsonSession(new List<JsonDocument>() { jsonDocument });

                if (bUpdated)
                {
                    // Demo pages are read from app resources, so no cache path is passed.
                    bUpdated = await _ProcessDemoNotePages(jsonDocument, null, token);
                }
                if (bUpdated)
                {
                    await appFormsViewHandler.ScanPagesReadyInDataStore(MobileHomeItemType.NoteFolder, token);
                }

                bUpdated = true;
            }
            catch (Exception)
            {
                bUpdated = false;
            }

            return await Task.FromResult(bUpdated);
        }

        /// <summary>
        /// Builds six page descriptors whose file names are the prefix followed by the numbers 1 to
        /// 6 and a png extension. Example: the prefix Welcome-notes-FR gives Welcome-notes-FR1.png
        /// through Welcome-notes-FR6.png. Every page shares the same paper id and size.
        /// </summary>
        private List<JsonPage> GetListDemoNoteJsonPages(string fileName)
        {
            var JsonDemoPageCount = 6;
            var pageArray = new List<JsonPage>(JsonDemoPageCount);
            for (int i = 1; i <= JsonDemoPageCount; i++)
            {
                // Six demo pages are built with fixed paper id and size. pageID -1 marks them as
                // having no printed page.
                var newPage = new JsonPage
                {
                    paperID = 150,
                    filename = $"{fileName}{i}" + "." + "png",
                    pageID = -1,
                    width = 1125,
                    height = 1625
                };
                pageArray.Add(newPage);
            }

            return pageArray;
        }

        /// <summary>
        /// Wraps the given documents in a session with a fixed id; the demo path builds this
        /// session but reads only its document.
        /// </summary>
        private JSonSession GetDemoNoteJsonSession(List<JsonDocument> jsonDocuments)
        {
            var newSessione = new JSonSession()
            {
                documents = jsonDocuments,
                IDSession = 1000
            };
            return newSessione;
        }

        /// <summary>
        /// overwrite and landscape keep their default values, and only the fields the demo import
        /// reads are set.
        /// </summary>
        private JsonDocument GetDemoNoteDocument(List<JsonPage> jsonPages)
        {
            var newDocument = new JsonDocument
            {
                appID = JsonAppIDType.APPID_NONE,
                colorID = 0,
                pages = jsonPages,
                folderID = 0,
                title = _sharedTranslationService.DefaultDemoNotenameText
            };
            return newDocument;
        }
        #endregion

        #region UpdateHWRDictionnary Methods
        /// <summary>
        /// Builds the words to add to the handwriting lexicon from titles changed since the last
        /// call. It reads two stored marks, one for note folders and one for notes, lists the newer
        /// titles up to the per-call limits, and moves each mark to the last item listed. It then
        /// splits the merged titles into words and returns only those the lexicon does not yet
        /// hold. The marks are moved before the words are built, so they advance even when the
        /// caller discards the result.
        /// </summary>
        public IEnumerable<string> UpdateHWRDictionnary()
        {
            var sharedTranslation = _containerService.Resolve<ISharedTranslationService>();
            var hwrLastNoteFolderTitleDate = DateTimeOffset.Parse(sharedTranslation.HWRLastNoteFolderTitleDate, System.Globalization.CultureInfo.InvariantCulture);
            // Reads at most 15 folder titles and 35 note titles changed after the stored mark. The
            // +1 second skips the item already recorded, and the mark moves to the last item
            // returned.
            var newItemsFolderTitle = _containerService.Resolve<INoteFolderService>().ListAllTitles(hwrLastNoteFolderTitleDate.AddSeconds(1), 15);
            // The mark takes the LastUpdatedDate of the final item in the listing, so the listing
            // order decides how far the mark moves; with no new items the mark is unchanged.
            var noteFolder = newItemsFolderTitle.LastOrDefault();
            if (noteFolder != null)
            {
                sharedTranslation.HWRLastNoteFolderTitleDate = noteFolder.LastUpdatedDate.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            var hwrLastNoteTitleDate = DateTimeOffset.Parse(sharedTranslation.HWRLastNoteTitleDate, System.Globalization.CultureInfo.InvariantCulture);
            var newItems = _containerService.Resolve<INoteService>().ListAllTitles(hwrLastNoteTitleDate.AddSeconds(1), 35);
            var note = newItems.LastOrDefault();
            if (note != null)
            {
                sharedTranslation.HWRLastNoteTitleDate = note.LastUpdatedDate.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            var allnotetitles = newItems?.Select(p => p.Title);
            var allnoteFolderTitles = newItemsFolderTitle?.Select(p => p.Title);

            // Union removes duplicate titles before they are split into words.
            IEnumerable<string> allhwrsentence = allnotetitles.Union(allnoteFolderTitles);
            var ret = new List<string>();
            for (int i = 0; i < allhwrsentence.Count(); i++)
            {
                var sentence = allhwrsentence.ElementAt(i);
                if (!string.IsNullOrEmpty(sentence))
                {
                    var sentenceWord = StringSplitter.SplitAndNormalize(sentence, 1);

                    for (int j = 0; j < sentenceWord.Length; j++)
                    {
                        // The lexicon lives for the life of this service, so each word is returned
                        // only once across calls. Only words new to it are sent on for handwriting
                        // recognition.
                        if (!_hwrSortedLexicon.Contains(sentenceWord[j]))
                        {
                            _hwrSortedLexicon.Add(sentenceWord[j]);
                            // ret keeps the order in which words were first seen in this call,
                            // unlike the sorted lexicon. Example: the titles Maths homework and
                            // Maths test return the shared word only once.
                            ret.Add(sentenceWord[j]);
                        }
                    }
                }
            }

            return ret;
        }
        #endregion

        #region RegisterNewScanPagesInDataStore Subfolder Methods

        /// <summary>
        /// Returns the id of the session's flashcard subfolder for this colour, creating that
        /// subfolder below the given parent on the first flashcard of that colour. Each call adds
        /// one to the subfolder's FlashCardsCount, saves both the parent and the subfolder, and
        /// points the UpdatedFolder fields at the parent rather than the subfolder.
        /// </summary>
        private async Task<string> _GetFlashCardSubFolderIdAsync(ColorTypeDef color, JsonAppIDType appID, int? folderID, string folder, string flashcardParentFolderId)
        {
            FlashCardFolder flashcardSubFolder = null;
            FlashCardFolder flashcardParentFolder = null;
            string destinationFolderId;

            var flashcardfolderService = _containerService.Resolve<IFlashCardFolderService>();

            // One subfolder is created per colour per import session, because
            // flashcardSubFolderColor is cleared at the start of RegisterNewScanPagesInDataStore.
            // Later flashcard documents of the same colour in that session reuse the cached folder
            // id and create no new folder.
            if (!flashcardSubFolderColor.ContainsKey((int)color))
            {
                // The default title is the colour-folder text, a spaced dash, then the colour's
                // title; ColorNone uses the default flashcard folder name instead.
                var FlashcardColorFolder = $"{_sharedTranslationService.ColorFlashcardFoldernameText} - {_defaultFolderAggregation.GetColorTitle(color)}";
                if (color == ColorTypeDef.ColorNone)
                    FlashcardColorFolder = _sharedTranslationService.DefaultFlashcardFoldernameText;
                // A flashbook with folderID 999 takes its handwritten folder name as the subfolder
                // title unless the name was read as "?". folderID.Value throws when folderID is
                // null.
                if (appID == JsonAppIDType.APPID_FLASHBOOK && folderID.Value == 999 && folder != "?")
                    FlashcardColorFolder = folder;

                destinationFolderId = Guid.NewGuid().ToString();

                flashcardSubFolder = new FlashCardFolder
                {
                    Id = destinationFolderId,
                    Title = FlashcardColorFolder,
                    ColorValue = (int)color,
                    NotRevised = 0,
                    CreationDate = DateTimeOffset.UtcNow,
                    DeletedDate = null,
                    FlashCardsCount = 0,
                    ParentFolderId = flashcardParentFolderId,
                };
                await flashcardfolderService.AddAsync(flashcardSubFolder);
                // The id is cached only after AddAsync returns, so the next flashcard of the same
                // colour in this session finds it.
                flashcardSubFolderColor.Add((int)color, flashcardSubFolder.Id);
            }
            else
            {
                destinationFolderId = flashcardSubFolderColor[(int)color];
            }

            if (flashcardSubFolder == null)
            {
                // For a cached id the folder is read from the store, so the count increment below
                // starts from the saved value.
                flashcardSubFolder = await flashcardfolderService.GetByIdAsync(destinationFolderId);
            }
            // The parent is fetched on every call, and its title feeds UpdatedFolderTitle.
            flashcardParentFolder = await flashcardfolderService.GetByIdAsync(flashcardParentFolderId);

            // Every call counts one more flashcard in the subfolder, whether the folder was just
            // created or came from the cache. Both the parent and the subfolder are then saved.
            flashcardSubFolder.FlashCardsCount++;
            // UpdatedFolderID is the parent folder id, not the subfolder id that this method
            // returns.
            _updatedFolderID = flashcardParentFolderId;
            _updatedFolderTitle = flashcardParentFolder?.Title;
            _updatedFolderType = HomeItemType.FlashCardFolder;

            // flashcardParentFolder.Id is dereferenced with no null check, so a parent id that
            // cannot be found throws here.
            await flashcardfolderService.UpdateAsync(flashcardParentFolder.Id, flashcardParentFolder);
            await flashcardfolderService.UpdateAsync(flashcardSubFolder.Id, flashcardSubFolder);

            return destinationFolderId;
        }
        #endregion
    }
}
