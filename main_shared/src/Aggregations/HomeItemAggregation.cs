/*
 * Builds the HomeItemDTO entries for a home screen and manages note, card and flash card folders.
 * The entries cover root folders, summary folders for unfiled items, memos, reminders, diary and
 * shared documents, folder contents, recent items and reminder lists. Every public method resolves
 * the domain services it needs from the DryIoc container at call time, reads or writes entities
 * through them, and turns entities into HomeItemDTOs through the mapper aggregation. Most methods
 * catch every exception: read methods then return null, and batch update and delete methods return
 * their whole input as the failed items. Deleting a folder first walks its subtree into one of
 * three instance list fields, then deletes the contents of every folder collected, then the
 * folder's own contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Domain.Aggregations;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.Services;
using sync_shared;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;

namespace main_shared.Aggregations
{
    /// <summary>
    /// Holds no cached domain services, only the container, two helper aggregations and three
    /// scratch lists that the folder-deletion methods fill while walking a folder tree.
    /// </summary>
    public class HomeItemAggregation : IHomeItemAggregation
    {
        /// <summary>
        /// Services are resolved from this container inside each method rather than stored in
        /// fields. The object therefore needs the container to be populated only by the time a
        /// method runs, not at construction.
        /// </summary>
        private readonly IContainer _containerService;
        /// <summary>
        /// Maps domain entities such as folders, notes, cards, flash cards, pages, memos and
        /// agendas to HomeItemDTOs. It is created with new rather than taken from the container.
        /// </summary>
        private readonly IMapperAggregation _mapperAggregation;
        /// <summary>
        /// Used only by DeleteListOfSharedItemDTO, to clean the zip folder of a shared document
        /// after its record is deleted.
        /// </summary>
        private readonly IFileAggregation _fileAggregation;

        /// <summary>
        /// Scratch list that recursiveListOfSubfolder(NoteFolder, ...) fills with the subfolders
        /// below the note folder being deleted. DeleteNoteFolderHomeItem replaces it with a new
        /// list before each walk, so it holds only the current folder's subtree.
        /// </summary>
        private List<NoteFolder> listNoteFoldersToDelete;
        /// <summary>
        /// Scratch list for the card folder subtree being deleted; DeleteCardFolderHomeItem
        /// rebuilds it per folder item, as with the note list.
        /// </summary>
        private List<CardFolder> listCardFoldersToDelete;
        /// <summary>
        /// Scratch list for the flash card folder subtree being deleted;
        /// DeleteFlashCardFolderHomeItem rebuilds it per folder item and also reads each entry's
        /// AlertId.
        /// </summary>
        private List<FlashCardFolder> listFlashCardFoldersToDelete;

        /// <summary>
        /// Only stores the container and builds the two helper aggregations; no domain service is
        /// resolved here.
        /// </summary>
        public HomeItemAggregation(IContainer container)
        {
            _containerService = container;
            _mapperAggregation = new MapperAggregation();
            _fileAggregation = new FileAggregation();
        }

        /// <summary>
        /// Returns the top-level card folders as HomeItemDTOs, in whatever order
        /// ListNotOrderedParentCardFolders yields, with no sorting here. Returns null if resolving,
        /// listing or mapping throws.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListParentCardFolder()
        {
            try
            {
                var cardFolderService = _containerService.Resolve<ICardFolderService>();

                var listCardFolders = cardFolderService.ListNotOrderedParentCardFolders();

                return _mapperAggregation.MapperList(listCardFolders);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern as ListParentCardFolder, for top-level flash card folders.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListParentFlashCardFolder()
        {
            try
            {
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                var listFlashCardFolders = flashCardFolderService.ListNotOrderedParentFlashCardFolders();

                return _mapperAggregation.MapperList(listFlashCardFolders);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern as ListParentCardFolder, for top-level note folders.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListParentNoteFolder()
        {
            try
            {
                var noteFolderService = _containerService.Resolve<INoteFolderService>();

                var listNoteFolders = noteFolderService.ListNotOrderedParentNoteFolders();

                return _mapperAggregation.MapperList(listNoteFolders);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Treats HomeItemId as a calendar page id and builds a month folder entry for that page's
        /// month within the same calendar. Example: a page with PageMonth 3 in a calendar that has
        /// four pages that month yields HomeTypeDef DairyMonthFolder, Count 4, HomeItemId "3" and
        /// the translated March title. If the month query returns nothing, the input DTO is
        /// returned unchanged. If the page is not found, reading PageMonth throws and the method
        /// returns null.
        /// </summary>
        public async Task<HomeItemDTO> PageParentDiaryFolder(HomeItemDTO homeItemDTO)
        {
            try
            {
                var calendarPageService = _containerService.Resolve<ICalendarPageService>();
                var TranslationService = _containerService.Resolve<ISharedTranslationService>();

                // The page is loaded only to learn its month and its parent calendar; the result
                // describes the whole month, not this page.
                var calendarPage = await calendarPageService.GetByIdAsync(homeItemDTO.HomeItemId);

                var pageMonth = calendarPage.PageMonth;
                var parentId = calendarPage.CalendarId;

                // Both the calendar id and the month come from the stored page, so the month
                // folder belongs to the same calendar as the page.
                var listcalendarPage = calendarPageService.ListOrderedInAMonthFromParentId(parentId, pageMonth);

                if (listcalendarPage != null && listcalendarPage.Count() > 0)
                {
                    var homeItemDtoFolder = new HomeItemDTO();
                    homeItemDtoFolder.HomeTypeDef = HomeItemType.DairyMonthFolder;
                    homeItemDtoFolder.Count = listcalendarPage.Count();
                    // The month number, not the page id, becomes the HomeItemId. This matches the
                    // ids ListAllDairyPageFolder and ListAllDairyMonthFolder give their month
                    // folders.
                    homeItemDtoFolder.HomeItemId = pageMonth.ToString();
                    homeItemDtoFolder.Title = TextForMonth(pageMonth);
                    return homeItemDtoFolder;
                };

                return homeItemDTO;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps a month number from 1 to 12 to its translated name from ISharedTranslationService.
        /// Any other value, such as 0 or 13, matches no case and returns string.Empty. The
        /// translation service is resolved on every call, so the month-folder loops resolve it once
        /// for each month that has pages.
        /// </summary>
        private string TextForMonth(int month)
        {
            var textMonth = string.Empty;
            var TranslationService = _containerService.Resolve<ISharedTranslationService>();

            switch (month)
            {
                case 1:
                    textMonth = TranslationService.JanuaryText;
                    break;
                case 2:
                    textMonth = TranslationService.FebruaryText;
                    break;
                case 3:
                    textMonth = TranslationService.MarchText;
                    break;
                case 4:
                    textMonth = TranslationService.AprilText;
                    break;
                case 5:
                    textMonth = TranslationService.MayText;
                    break;
                case 6:
                    textMonth = TranslationService.JuneText;
                    break;
                case 7:
                    textMonth = TranslationService.JulyText;
                    break;
                case 8:
                    textMonth = TranslationService.AugustText;
                    break;
                case 9:
                    textMonth = TranslationService.SeptemberText;
                    break;
                case 10:
                    textMonth = TranslationService.OctoberText;
                    break;
                case 11:
                    textMonth = TranslationService.NovemberText;
                    break;
                case 12:
                    textMonth = TranslationService.DecemberText;
                    break;
            }

            return textMonth;
        }

        /// <summary>
        /// Builds the single "MemoRootFolder" entry that summarises all memos, or returns null when
        /// there are none. Unlike most methods here it has no try/catch, so a service failure
        /// propagates to the caller.
        /// </summary>
        public HomeItemDTO MemoFolderHomeItemDTO()
        {
            var memoPageService = _containerService.Resolve<IMemoPageService>();
            var TranslationService = _containerService.Resolve<ISharedTranslationService>();

            // The total comes from counting the full creation-ordered list, so every memo page is
            // loaded just to obtain the count.
            var totalMemoCount = memoPageService.ListOrderedByCreationDateDesc().Count();
            if (totalMemoCount > 0)
            {
                // Each query is asked for a one-item window, and FirstOrDefault takes that item.
                // The dates shown come from the pages these orderings put first, not from a scan
                // done here.
                var creationMemoPageDTO = memoPageService.ListOrderedByCreationDate(0, 1).FirstOrDefault();
                var updatedMemoPageDTO = memoPageService.ListOrderedByUpdatedDate(0, 1, false, true).FirstOrDefault();

                // Fixed placeholder used for either date when its query yields no page even though
                // the count is positive.
                var defaultOfflineDatetime = new DateTimeOffset(new DateTime(2000, 1, 1));

                return new HomeItemDTO()
                {
                    HomeItemId = "MemoRootFolder",
                    HomeTypeDef = HomeItemType.MemoFolder,
                    Count = totalMemoCount,
                    Title = TranslationService.MyMemosFoldernameText,
                    CreationDate = creationMemoPageDTO == null ? defaultOfflineDatetime : creationMemoPageDTO.CreationDate,
                    LastUpdatedDate = updatedMemoPageDTO == null ? defaultOfflineDatetime : updatedMemoPageDTO.LastUpdatedDate
                };
            }

            return null;
        }

        /// <summary>
        /// Builds the "UnfilledRootFolder" entry for notes, cards and flash cards that have no
        /// parent folder (ListByParentId(null)). Count is the sum over the three kinds. Each date
        /// is the newest of the three per-kind newest values. Example: 2 unfiled notes and 3
        /// unfiled cards give Count 5; if the newest card update is later than the newest note
        /// update, the card's date becomes LastUpdatedDate. Returns null when all three lists are
        /// null or empty, or on any exception.
        /// </summary>
        public HomeItemDTO UnfilledHomeItemDTO()
        {
            try
            {
                var totalItem = 0;
                HomeItemDTO homeItemDTO = null;
                var listCreationDate = new List<DateTimeOffset>();
                var listUpdatedDate = new List<DateTimeOffset>();
                var noteService = _containerService.Resolve<INoteService>();
                var cardService = _containerService.Resolve<ICardService>();
                var flashcardService = _containerService.Resolve<IFlashCardService>();
                var TranslationService = _containerService.Resolve<ISharedTranslationService>();

                // A null parent id selects the items that sit outside every folder;
                // UnfilledFolderContent uses the same three queries to list them.
                var unfilledNotesList = noteService.ListByParentId(null);
                // The Count() > 0 guard is required: ListLastUpdatedDateAndCreationDate reads
                // .Value on a null nullable for an empty sequence, which throws.
                if (unfilledNotesList != null && unfilledNotesList.Count() > 0)
                {
                    totalItem = totalItem + unfilledNotesList.Count();
                    var arrayNoteDatetimeOffset = ListLastUpdatedDateAndCreationDate(unfilledNotesList);

                    // Index 0 of the returned array is the newest CreationDate and index 1 the
                    // newest LastUpdatedDate; swapping the indexes would exchange the two dates in
                    // the entry.
                    listCreationDate.Add(arrayNoteDatetimeOffset[0]);
                    listUpdatedDate.Add(arrayNoteDatetimeOffset[1]);
                }

                // Cards follow the same steps as notes: their count joins the total and their
                // newest dates join the candidate lists.
                var unfilledCardList = cardService.ListByParentId(null);
                if (unfilledCardList != null && unfilledCardList.Count() > 0)
                {
                    totalItem = totalItem + unfilledCardList.Count();
                    var arrayCardDatetimeOffset = ListLastUpdatedDateAndCreationDate(unfilledCardList);

                    listCreationDate.Add(arrayCardDatetimeOffset[0]);
                    listUpdatedDate.Add(arrayCardDatetimeOffset[1]);
                }

                // Flash cards are the third and last kind counted; the candidate lists then hold
                // at most three dates each.
                var unfilledFlashCardList = flashcardService.ListByParentId(null);
                if (unfilledFlashCardList != null && unfilledFlashCardList.Count() > 0)
                {
                    totalItem = totalItem + unfilledFlashCardList.Count();
                    var arrayFlashCardDatetimeOffset = ListLastUpdatedDateAndCreationDate(unfilledFlashCardList);

                    listCreationDate.Add(arrayFlashCardDatetimeOffset[0]);
                    listUpdatedDate.Add(arrayFlashCardDatetimeOffset[1]);
                }

                // Sorting descending and taking the first element picks the maximum of the
                // per-kind values. With no values it yields default(DateTimeOffset), but totalItem
                // is then 0 and no entry is built.
                var interimDateOrder = listUpdatedDate.OrderByDescending(p => p).FirstOrDefault();
                var creationDate = listCreationDate.OrderByDescending(p => p).FirstOrDefault();

                if (totalItem > 0)
                {
                    homeItemDTO = new HomeItemDTO()
                    {
                        HomeItemId = "UnfilledRootFolder",
                        HomeTypeDef = HomeItemType.UnfiledFolder,
                        Count = totalItem,
                        Title = TranslationService.UnfiledFoldernameText,
                        CreationDate = creationDate,
                        LastUpdatedDate = interimDateOrder
                    };
                }

                return homeItemDTO;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the "ReminderRootFolder" entry from the alerts that ListOrderedNextAlarmDate
        /// returns for the current UTC time. Count is the number of alerts, CreationDate the newest
        /// alert creation date and LastUpdatedDate the newest alert update. Returns null if there
        /// are no alerts or on any failure.
        /// </summary>
        public HomeItemDTO RemindersHomeItemDTO()
        {
            try
            {
                HomeItemDTO homeItemDTO = null;
                var alertService = _containerService.Resolve<IAlertService>();
                var TranslationService = _containerService.Resolve<ISharedTranslationService>();
                // Placeholder dates. They are overwritten whenever any alert exists, and the entry
                // is built only in that case, so they never reach the result.
                var startDate = new DateTimeOffset(new DateTime(2000, 1, 1));
                var lastUpdatedDate = new DateTimeOffset(new DateTime(2000, 1, 1));
                var totalCount = 0;

                var listReminder = alertService.ListOrderedNextAlarmDate(DateTimeOffset.UtcNow);

                if (listReminder != null && listReminder.Count() > 0)
                {
                    totalCount = listReminder.Count();
                    // Because the order is descending, startDate holds the newest CreationDate
                    // among the alerts, not the earliest.
                    startDate = listReminder.OrderByDescending(p => p.CreationDate).FirstOrDefault().CreationDate;
                    lastUpdatedDate = listReminder.OrderByDescending(p => p.LastUpdatedDate).FirstOrDefault().LastUpdatedDate;
                };

                if (totalCount > 0)
                {
                    homeItemDTO = new HomeItemDTO()
                    {
                        HomeItemId = "ReminderRootFolder",
                        HomeTypeDef = HomeItemType.Reminders,
                        Count = totalCount,
                        Title = TranslationService.WithReminderFoldernameText,
                        CreationDate = startDate,
                        LastUpdatedDate = lastUpdatedDate
                    };
                };

                return homeItemDTO;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the diary root entry with HomeItemId "0" from all calendar pages. Count is the
        /// number of pages, CreationDate comes from the page the service lists first, and
        /// LastUpdatedDate is the newest update. Returns null when there are no pages or on
        /// failure.
        /// </summary>
        public HomeItemDTO RootDiaryHomeItemDTO()
        {
            try
            {
                HomeItemDTO homeItemDTO = null;
                var totalCount = 0;
                var calendarPageService = _containerService.Resolve<ICalendarPageService>();
                var TranslationService = _containerService.Resolve<ISharedTranslationService>();

                var calendarPageList = calendarPageService.ListOrderedByCreationDate();

                if (calendarPageList != null && calendarPageList.Count() > 0)
                {
                    totalCount = calendarPageList.Count();
                    // No sorting is done for CreationDate; it depends on which end
                    // ListOrderedByCreationDate starts from. LastUpdatedDate, by contrast, is an
                    // explicit maximum.
                    var creationDate = calendarPageList.First().CreationDate;
                    var lastUpdatedDate = calendarPageList.OrderByDescending(p => p.LastUpdatedDate).First().LastUpdatedDate;

                    homeItemDTO = new HomeItemDTO()
                    {
                        HomeItemId = 0.ToString(),
                        HomeTypeDef = HomeItemType.DairyRootFolder,
                        Count = totalCount,
                        Title = TranslationService.DairyPagesFoldernameText,
                        CreationDate = creationDate,
                        LastUpdatedDate = lastUpdatedDate
                    };
                };

                return homeItemDTO;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the "SharedRootFolder" entry. The parent-document list decides whether the entry
        /// exists and supplies its dates, while Count comes from AllCount(), so Count can differ
        /// from the number of parent documents listed. Returns null when there are no parent
        /// documents or on failure.
        /// </summary>
        public HomeItemDTO SharedHomeItemDTO()
        {
            try
            {
                HomeItemDTO homeItemDTOSharingDocument = null;
                var totalCount = 0;
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
                var TranslationService = _containerService.Resolve<ISharedTranslationService>();

                var sharingDocumentmList = sharingDocumentService.ListParentOrderedByCreationDateDesc();

                if (sharingDocumentmList != null && sharingDocumentmList.Count() > 0)
                {
                    // AllCount() is a separate query from the list above, so its result is not
                    // bounded by that list's length.
                    totalCount = sharingDocumentService.AllCount();
                    // The list is ordered by creation date descending, so its first element gives
                    // the newest parent document's creation date.
                    var creationDate = sharingDocumentmList.First().CreationDate;
                    var lastUpdatedDate = sharingDocumentmList.OrderByDescending(p => p.LastUpdatedDate).First().LastUpdatedDate;

                    homeItemDTOSharingDocument = new HomeItemDTO()
                    {
                        HomeItemId = "SharedRootFolder",
                        HomeTypeDef = HomeItemType.SharedFolder,
                        Count = totalCount,
                        Title = TranslationService.SharedWithMeFoldernameText,
                        CreationDate = creationDate,
                        LastUpdatedDate = lastUpdatedDate
                    };
                };

                return homeItemDTOSharingDocument;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps the notes that ListOrderedByUpdatedDate returns for the arguments 0 and 30. A null
        /// result from the service gives an empty list, so null from this method signals only an
        /// exception. The other recent-item lists follow the same pattern.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListRecentNoteHomeItems()
        {
            try
            {
                var listHomeItemDTO = new List<HomeItemDTO>();
                var noteService = _containerService.Resolve<INoteService>();

                var listNotes = noteService.ListOrderedByUpdatedDate(0, 30);
                if (listNotes != null)
                {
                    listHomeItemDTO.AddRange(_mapperAggregation.MapperList(listNotes));
                };

                return listHomeItemDTO.AsEnumerable();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as ListRecentNoteHomeItems, for cards.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListRecentCardHomeItems()
        {
            try
            {
                var listHomeItemDTO = new List<HomeItemDTO>();
                var cardService = _containerService.Resolve<ICardService>();

                var listCards = cardService.ListOrderedByUpdatedDate(0, 30);
                if (listCards != null)
                {
                    listHomeItemDTO.AddRange(_mapperAggregation.MapperList(listCards));
                };

                return listHomeItemDTO.AsEnumerable();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as ListRecentNoteHomeItems, for flash cards, except that each entry also gets its
        /// pages attached.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListRecentFlashCardHomeItems()
        {
            try
            {
                var listHomeItemDTO = new List<HomeItemDTO>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();

                var listFlashCards = flashCardService.ListOrderedByUpdatedDate(0, 30);
                if (listFlashCards != null)
                {
                    // Pages are attached with the default trash value false and ordered fronts
                    // before backs by AddPagesToListOfFlashCardHomeItem.
                    listHomeItemDTO.AddRange(AddPagesToListOfFlashCardHomeItem(_mapperAggregation.MapperList(listFlashCards)));
                };

                return listHomeItemDTO.AsEnumerable();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as ListRecentNoteHomeItems, for memo pages.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListRecentMemoHomeItems()
        {
            try
            {
                var listHomeItemDTO = new List<HomeItemDTO>();
                var memoPageService = _containerService.Resolve<IMemoPageService>();

                var listMemoPage = memoPageService.ListOrderedByUpdatedDate(0, 30);
                if (listMemoPage != null)
                {
                    listHomeItemDTO.AddRange(_mapperAggregation.MapperList(listMemoPage));
                };

                return listHomeItemDTO.AsEnumerable();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as ListRecentNoteHomeItems, for calendar pages; the list is returned directly
        /// rather than through AsEnumerable.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListRecentCalendarPageHomeItems()
        {
            try
            {
                var listHomeItemDTO = new List<HomeItemDTO>();
                var _calendarPageService = _containerService.Resolve<ICalendarPageService>();

                var listCalendarPages = _calendarPageService.ListOrderedByUpdatedDate(0, 30);
                if (listCalendarPages != null)
                {
                    listHomeItemDTO.AddRange(_mapperAggregation.MapperList(listCalendarPages));
                };

                return listHomeItemDTO;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Lists note pages that carry reminders and keeps those whose alert exists and whose
        /// AlarmDate is strictly after the current UTC time. Each kept entry takes ReminderDate
        /// from the alert, PageNumber from SortOrder, and ColorValue and Title from the page's
        /// note. Alerts and notes are fetched one await at a time, so n pages cost up to 2n
        /// lookups. If a note lookup returns null, reading its properties throws and the whole
        /// method returns null.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListNotePagesWithRemindersHomeItems()
        {
            try
            {
                var homeItemDTOs = new List<HomeItemDTO>();
                var notePageService = _containerService.Resolve<INotePageService>();
                var alertService = _containerService.Resolve<IAlertService>();
                var noteService = _containerService.Resolve<INoteService>();

                // The service already limits the list to pages with reminders; this method only
                // checks whether each reminder is still in the future.
                var notePages = notePageService.ListOrderedByCreationDateWithReminders();
                if (notePages != null)
                {
                    foreach (var notePage in notePages)
                    {
                        // One alert lookup per page, awaited before the next page is processed.
                        var alertDTO = await alertService.GetByIdAsync(notePage.AlertId);

                        // A page whose alert is missing, or whose alarm time is now or earlier, is
                        // dropped silently rather than reported.
                        if (alertDTO != null && alertDTO.AlarmDate > DateTimeOffset.UtcNow)
                        {
                            // The parent note is fetched only for pages that pass the alarm check.
                            var noteDTO = await noteService.GetByIdAsync(notePage.NoteId);

                            // The page is mapped first, then the reminder, position and note
                            // fields below overwrite whatever the mapper set for them.
                            var homeItemPageDTO = _mapperAggregation.Mapper(notePage);

                            homeItemPageDTO.ReminderDate = alertDTO.AlarmDate;
                            homeItemPageDTO.PageNumber = notePage.SortOrder;
                            homeItemPageDTO.ColorValue = noteDTO.ColorValue;
                            // The entry shows its note's title rather than anything from the page
                            // itself.
                            homeItemPageDTO.Title = noteDTO.Title;

                            homeItemDTOs.Add(homeItemPageDTO);
                        }
                    }
                };

                return homeItemDTOs;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as ListNotePagesWithRemindersHomeItems, for card pages; color and title come from
        /// the parent card found through CardId.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListCardPagesWithRemindersHomeItems()
        {
            try
            {
                var homeItemDTOs = new List<HomeItemDTO>();
                var cardPageService = _containerService.Resolve<ICardPageService>();
                var alertService = _containerService.Resolve<IAlertService>();
                var cardService = _containerService.Resolve<ICardService>();

                var cardPages = cardPageService.ListOrderedByCreationDateWithReminders();
                if (cardPages != null)
                {
                    foreach (var cardPage in cardPages)
                    {
                        // One alert lookup per card page, awaited in sequence.
                        var alertDTO = await alertService.GetByIdAsync(cardPage.AlertId);

                        if (alertDTO != null && alertDTO.AlarmDate > DateTimeOffset.UtcNow)
                        {
                            // The parent card is loaded only for pages whose alarm is still ahead.
                            var cardDTO = await cardService.GetByIdAsync(cardPage.CardId);

                            var homeItemPageDTO = _mapperAggregation.Mapper(cardPage);

                            homeItemPageDTO.ReminderDate = alertDTO.AlarmDate;
                            homeItemPageDTO.PageNumber = cardPage.SortOrder;
                            homeItemPageDTO.ColorValue = cardDTO.ColorValue;
                            homeItemPageDTO.Title = cardDTO.Title;

                            homeItemDTOs.Add(homeItemPageDTO);
                        }
                    }
                };

                return homeItemDTOs;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Lists flash card folders with reminders whose alerts are still in the future, titled
        /// with the folder's own Title. No parent lookup is needed, so each folder costs one alert
        /// lookup.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListFlashCardFoldersWithRemindersHomeItems()
        {
            try
            {
                var homeItemDTOs = new List<HomeItemDTO>();
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
                var alertService = _containerService.Resolve<IAlertService>();

                var flashCardFolders = flashCardFolderService.ListOrderedWithReminders();
                if (flashCardFolders != null)
                {
                    foreach (var flashCardFolder in flashCardFolders)
                    {
                        // Folders whose alert is missing or already past are left out, not
                        // reported.
                        var alertDTO = await alertService.GetByIdAsync(flashCardFolder.AlertId);

                        if (alertDTO != null && alertDTO.AlarmDate > DateTimeOffset.UtcNow)
                        {
                            var homeItemPageDTO = _mapperAggregation.Mapper(flashCardFolder);

                            homeItemPageDTO.ReminderDate = alertDTO.AlarmDate;
                            homeItemPageDTO.Title = flashCardFolder.Title;

                            homeItemDTOs.Add(homeItemPageDTO);
                        }
                    }
                };

                return homeItemDTOs;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same filter for memo pages. Only ReminderDate is set after mapping; the title and other
        /// fields stay as the mapper produced them.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListMemoPagesWithRemindersHomeItems()
        {
            try
            {
                var homeItemDTOs = new List<HomeItemDTO>();
                var memoPageService = _containerService.Resolve<IMemoPageService>();
                var alertService = _containerService.Resolve<IAlertService>();

                var memoPages = memoPageService.ListOrderedByCreationDateWithReminders();
                if (memoPages != null)
                {
                    foreach (var memoPage in memoPages)
                    {
                        var alertDTO = await alertService.GetByIdAsync(memoPage.AlertId);

                        if (alertDTO != null && alertDTO.AlarmDate > DateTimeOffset.UtcNow)
                        {
                            // The mapper supplies everything except the reminder date, which comes
                            // from the alert.
                            var homeItemPageDTO = _mapperAggregation.Mapper(memoPage);
                            homeItemPageDTO.ReminderDate = alertDTO.AlarmDate;

                            homeItemDTOs.Add(homeItemPageDTO);
                        }
                    }
                };

                return homeItemDTOs;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same filter for calendar pages. Each entry is titled with its agenda, found through
        /// CalendarId, so all pages of one agenda show the same title.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListCalendarPageWithRemindersHomeItems()
        {
            try
            {
                var homeItemDTOs = new List<HomeItemDTO>();
                var calendarPageService = _containerService.Resolve<ICalendarPageService>();
                var alertService = _containerService.Resolve<IAlertService>();
                var agendaService = _containerService.Resolve<IAgendaService>();

                var calendarPages = calendarPageService.ListOrderedByCreationDateWithReminders();
                if (calendarPages != null)
                {
                    foreach (var calendarPage in calendarPages)
                    {
                        var alertDTO = await alertService.GetByIdAsync(calendarPage.AlertId);

                        if (alertDTO != null && alertDTO.AlarmDate > DateTimeOffset.UtcNow)
                        {
                            // The agenda is loaded once per qualifying page, even when several
                            // pages share an agenda.
                            var agendaDTO = await agendaService.GetByIdAsync(calendarPage.CalendarId);

                            var homeItemPageDTO = _mapperAggregation.Mapper(calendarPage);
                            homeItemPageDTO.ReminderDate = alertDTO.AlarmDate;
                            homeItemPageDTO.Title = agendaDTO.Title;

                            homeItemDTOs.Add(homeItemPageDTO);
                        }
                    }
                };

                return homeItemDTOs;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Copies ColorValue and Title from each HomeItemDTO onto the note folder with the same id
        /// and saves it. Returns the items whose folder was not found; an empty result means every
        /// item was updated. On an exception the whole input is returned, including items already
        /// saved before the failure.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> UpdateNoteFolderHomeItem(IEnumerable<HomeItemDTO> listNoteFolderHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var noteFolderService = _containerService.Resolve<INoteFolderService>();

                foreach (var item in listNoteFolderHomeItems)
                {
                    // HomeItemId must be the folder's stored id; any other value ends up in the
                    // returned list.
                    var noteFolderToUpdate = await noteFolderService.GetByIdAsync(item.HomeItemId);
                    if (noteFolderToUpdate != null)
                    {
                        noteFolderToUpdate.ColorValue = item.ColorValue;
                        noteFolderToUpdate.Title = item.Title;

                        // Each save is awaited before the next item is looked up, so items are
                        // written in input order.
                        await noteFolderService.UpdateAsync(noteFolderToUpdate.Id, noteFolderToUpdate);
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
                return listNoteFolderHomeItems;
            }
        }

        /// <summary>
        /// Same as UpdateNoteFolderHomeItem, for card folders.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> UpdateCardFolderHomeItem(IEnumerable<HomeItemDTO> listCardFolderHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var cardFolderService = _containerService.Resolve<ICardFolderService>();

                foreach (var item in listCardFolderHomeItems)
                {
                    var cardFolderToUpdate = await cardFolderService.GetByIdAsync(item.HomeItemId);
                    if (cardFolderToUpdate != null)
                    {
                        cardFolderToUpdate.ColorValue = item.ColorValue;
                        cardFolderToUpdate.Title = item.Title;

                        await cardFolderService.UpdateAsync(cardFolderToUpdate.Id, cardFolderToUpdate);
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
                return listCardFolderHomeItems;
            }
        }

        /// <summary>
        /// Same as UpdateNoteFolderHomeItem, for flash card folders.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> UpdateFlashCardFolderHomeItem(IEnumerable<HomeItemDTO> listFlashCardFolderdHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                foreach (var item in listFlashCardFolderdHomeItems)
                {
                    var flashCardFolderToUpdate = await flashCardFolderService.GetByIdAsync(item.HomeItemId);
                    if (flashCardFolderToUpdate != null)
                    {
                        flashCardFolderToUpdate.ColorValue = item.ColorValue;
                        flashCardFolderToUpdate.Title = item.Title;

                        await flashCardFolderService.UpdateAsync(flashCardFolderToUpdate.Id, flashCardFolderToUpdate);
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
                return listFlashCardFolderdHomeItems;
            }
        }

        /// <summary>
        /// Same as UpdateNoteFolderHomeItem, for notes. It also copies RevisionStatus from the DTO
        /// into the note's RevisionValue.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> UpdateNoteHomeItem(IEnumerable<HomeItemDTO> listNoteHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var noteService = _containerService.Resolve<INoteService>();

                foreach (var item in listNoteHomeItems)
                {
                    var noteToUpdate = await noteService.GetByIdAsync(item.HomeItemId);
                    if (noteToUpdate != null)
                    {
                        noteToUpdate.ColorValue = item.ColorValue;
                        noteToUpdate.Title = item.Title;
                        noteToUpdate.RevisionValue = item.RevisionStatus;

                        await noteService.UpdateAsync(noteToUpdate.Id, noteToUpdate);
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
                return listNoteHomeItems;
            }
        }

        /// <summary>
        /// Same as UpdateNoteHomeItem, for cards, including the RevisionStatus to RevisionValue
        /// copy.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> UpdateCardHomeItem(IEnumerable<HomeItemDTO> listCardHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var cardService = _containerService.Resolve<ICardService>();

                foreach (var item in listCardHomeItems)
                {
                    var cardToUpdate = await cardService.GetByIdAsync(item.HomeItemId);
                    if (cardToUpdate != null)
                    {
                        cardToUpdate.ColorValue = item.ColorValue;
                        cardToUpdate.Title = item.Title;
                        cardToUpdate.RevisionValue = item.RevisionStatus;

                        await cardService.UpdateAsync(cardToUpdate.Id, cardToUpdate);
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
                return listCardHomeItems;
            }
        }

        /// <summary>
        /// Returns the contents of a note folder: its direct subfolders newest first, then its
        /// notes newest first, so folders come before notes. A folder that is not found gives an
        /// empty list; an exception gives null.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> NoteFolderContent(HomeItemDTO noteFolderHomeItem)
        {
            var homeItemDtos = new List<HomeItemDTO>();

            try
            {
                var noteFolderService = _containerService.Resolve<INoteFolderService>();

                var noteFolder = await noteFolderService.GetByIdAsync(noteFolderHomeItem.HomeItemId);
                if (noteFolder != null)
                {
                    // Only direct children are listed; deeper subfolders appear when their own
                    // parent is opened.
                    var noteSubFolders = noteFolderService.ListNotOrdereredSubNoteFolders(noteFolder.Id);
                    if (noteSubFolders != null)
                    {
                        // Sorted here by CreationDate descending because the service query does
                        // not order its result.
                        var tempNoteFolderService = noteSubFolders.OrderByDescending(p => p.CreationDate).ToList();
                        homeItemDtos.AddRange(_mapperAggregation.MapperList(tempNoteFolderService));
                    }

                    var noteService = _containerService.Resolve<INoteService>();

                    // Notes are queried by the folder's stored Id rather than by the incoming
                    // HomeItemId, so only a folder that was actually found is used.
                    var notes = noteService.ListByParentId(noteFolder.Id);
                    if (notes != null)
                    {
                        var tempNoteService = notes.OrderByDescending(p => p.CreationDate).ToList();
                        homeItemDtos.AddRange(_mapperAggregation.MapperList(tempNoteService));
                    }
                }

                return homeItemDtos;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as NoteFolderContent, for card folders: direct subfolders newest first, then cards
        /// newest first.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> CardFolderContent(HomeItemDTO cardFolderHomeItem)
        {
            var homeItemDtos = new List<HomeItemDTO>();

            try
            {
                var cardFolderService = _containerService.Resolve<ICardFolderService>();

                var cardFolder = await cardFolderService.GetByIdAsync(cardFolderHomeItem.HomeItemId);
                if (cardFolder != null)
                {
                    var cardSubFolders = cardFolderService.ListNotOrdereredSubCardFolders(cardFolder.Id);
                    if (cardSubFolders != null)
                    {
                        var tempNoteFolderService = cardSubFolders.OrderByDescending(p => p.CreationDate).ToList();
                        homeItemDtos.AddRange(_mapperAggregation.MapperList(tempNoteFolderService));
                    }

                    var cardService = _containerService.Resolve<ICardService>();

                    var cards =  cardService.ListByParentId(cardFolder.Id);
                    if (cards != null)
                    {
                        var tempNoteService =  cards.OrderByDescending(p => p.CreationDate).ToList();
                        homeItemDtos.AddRange(_mapperAggregation.MapperList(tempNoteService));
                    }
                }

                return homeItemDtos;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Treats HomeItemId as a flash card folder id and returns that folder's flash cards oldest
        /// first, each with its pages attached. Pages come from the one-argument
        /// ListOrderedByPageFromParentId, so no trash flag is passed and fronts are not reordered
        /// before backs as in AddPagesToListOfFlashCardHomeItem. Subfolders are not included.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> FlashCardDeckContent(HomeItemDTO flashCardDeckHomeItem)
        {
            var homeItemDtos = new List<HomeItemDTO>();

            try
            {
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var flashCardPageService = _containerService.Resolve<IFlashCardPageService>();

                var flashCard = await flashCardFolderService.GetByIdAsync(flashCardDeckHomeItem.HomeItemId);
                if (flashCard != null)
                {
                    var flashCards = flashCardService.ListByParentId(flashCard.Id);
                    if (flashCards != null)
                    {
                        // Ascending creation order, unlike the newest-first order used for note
                        // and card folder contents.
                        flashCards = flashCards.OrderBy(p => p.CreationDate);

                        var tempListHomeItemFlashCard = _mapperAggregation.MapperList(flashCards);

                        foreach (var item in tempListHomeItemFlashCard)
                        {
                            // Pages are looked up by each mapped card's HomeItemId, one query per
                            // flash card.
                            var pages = flashCardPageService.ListOrderedByPageFromParentId(item.HomeItemId);
                            if (pages != null)
                            {
                                item.FlashCardsPages = pages.ToList<FlashCardPageDTO>();
                            }
                        }

                        homeItemDtos.AddRange(tempListHomeItemFlashCard);
                    }
                }

                return homeItemDtos;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the contents of a flash card folder. The first entry is a deck entry built by
        /// MapperDeck from the folder itself and titled with the translated default deck name; the
        /// direct subfolders follow, newest first. Flash cards are not listed here;
        /// FlashCardDeckContent lists the flash cards whose parent is a given folder id.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> FlashCardFolderContent(HomeItemDTO flashCardFolderHomeItem)
        {
            var homeItemDtos = new List<HomeItemDTO>();

            try
            {
                var homeItemDtoFlashCardDeck = new HomeItemDTO();
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
                var TranslationService = _containerService.Resolve<ISharedTranslationService>();

                var flashCardFolder = await flashCardFolderService.GetByIdAsync(flashCardFolderHomeItem.HomeItemId);
                if (flashCardFolder != null)
                {
                    var deckName = TranslationService.DefaultFlashcardDeckText;

                    // The deck entry is added before the subfolders, so it is always the first
                    // element when the folder exists.
                    homeItemDtos.Add(_mapperAggregation.MapperDeck(flashCardFolder, deckName));

                    var flashCardSubFolders = flashCardFolderService.ListNotOrderedSubFlashCardFolders(flashCardFolder.Id);
                    if (flashCardSubFolders != null)
                    {
                        var tempFlashCardFolderService = flashCardSubFolders.OrderByDescending(p => p.CreationDate).ToList();
                        homeItemDtos.AddRange(_mapperAggregation.MapperList(tempFlashCardFolderService));
                    }
                }

                return homeItemDtos;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Lists every item without a parent folder: notes, then cards, then flash cards with their
        /// pages attached. Its length equals the Count that UnfilledHomeItemDTO reports when both
        /// read the same data, since both use the same three queries.
        /// </summary>
        public IEnumerable<HomeItemDTO> UnfilledFolderContent()
        {
            var homeItemDtos = new List<HomeItemDTO>();

            try
            {
                var noteService = _containerService.Resolve<INoteService>();
                var cardService = _containerService.Resolve<ICardService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();

                #region NotesAdjustment

                var listUnfilledNotes = noteService.ListByParentId(null);

                if (listUnfilledNotes != null)
                {
                    homeItemDtos.AddRange(_mapperAggregation.MapperList(listUnfilledNotes));
                }

                #endregion

                #region CardsAdjustment

                var listUnfilledCards = cardService.ListByParentId(null);

                if (listUnfilledCards != null)
                {
                    homeItemDtos.AddRange(_mapperAggregation.MapperList(listUnfilledCards));
                }

                #endregion

                #region FlashcardsAdjustment

                var listUnfilledFlashCards = flashCardService.ListByParentId(null);

                if (listUnfilledFlashCards != null)
                {
                    // Flash cards get their pages with the default trash value false, ordered
                    // fronts before backs.
                    homeItemDtos.AddRange(AddPagesToListOfFlashCardHomeItem(_mapperAggregation.MapperList(listUnfilledFlashCards)));
                }

                #endregion

                return homeItemDtos;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps all agendas in the order ListAllAgendaByCreationDate returns them; a null result
        /// gives an empty list and an exception gives null.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListAllAgendaFolders()
        {
            try
            {
                var listAgendaHomeItems = new List<HomeItemDTO>();
                var agendabService = _containerService.Resolve<IAgendaService>();

                var listAgendas = agendabService.ListAllAgendaByCreationDate();
                if (listAgendas != null)
                {
                    listAgendaHomeItems.AddRange(_mapperAggregation.MapperList(listAgendas));
                }

                return listAgendaHomeItems;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// For the agenda named by AgendaId, makes one DairyMonthFolder entry for each month from 1
        /// to 12 that has pages. HomeItemId and AgendaMonth are set to the month number, Count to
        /// the page count and Title to the translated month name. AgendaYear is copied from the
        /// input DTO. Example: pages only in months 2 and 7 yield two entries, with ids "2" and
        /// "7". Twelve month queries run on every call.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListAllDairyPageFolder(HomeItemDTO agendaHomeItemDTO)
        {
            var homeItemDtos = new List<HomeItemDTO>();

            try
            {
                var calendarPageService = _containerService.Resolve<ICalendarPageService>();
                // AgendaId, not HomeItemId, identifies the agenda, so the input must carry it.
                string parentId = agendaHomeItemDTO.AgendaId;

                for (var month = 1; month <= 12; month++)
                {
                    // One query per month; months without pages produce no entry rather than an
                    // entry with Count 0.
                    var listCalendarPage = calendarPageService.ListOrderedInAMonthFromParentId(parentId, month);

                    if (listCalendarPage != null && listCalendarPage.Count() > 0)
                    {
                        var homeItem = new HomeItemDTO()
                        {
                            HomeItemId = month.ToString(),
                            HomeTypeDef = HomeItemType.DairyMonthFolder,
                            Count = listCalendarPage.Count(),
                            Title = TextForMonth(month),
                            AgendaId = parentId,
                            AgendaMonth = month,
                            AgendaYear = agendaHomeItemDTO.AgendaYear
                        };

                        homeItemDtos.Add(homeItem);
                    }
                };

                return homeItemDtos;
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Same as ListAllDairyPageFolder except for AgendaYear. Here the year is read from the
        /// first page of each month by formatting its StartDateRange with "yyyy" and parsing the
        /// four digits back to an int, so it comes from the data rather than from the caller.
        /// </summary>
        public IEnumerable<HomeItemDTO> ListAllDairyMonthFolder(HomeItemDTO agendaHomeItemDTO)
        {
            var homeItemDtos = new List<HomeItemDTO>();

            try
            {
                var calendarPageService = _containerService.Resolve<ICalendarPageService>();
                string parentId = agendaHomeItemDTO.AgendaId;

                for (var month = 1; month <= 12; month++)
                {
                    var listCalendarPage = calendarPageService.ListOrderedInAMonthFromParentId(parentId, month);

                    if (listCalendarPage != null && listCalendarPage.Count() > 0)
                    {
                        var homeItem = new HomeItemDTO()
                        {
                            HomeItemId = month.ToString(),
                            HomeTypeDef = HomeItemType.DairyMonthFolder,
                            Count = listCalendarPage.Count(),
                            Title = TextForMonth(month),
                            AgendaId = parentId,
                            AgendaYear = int.Parse(listCalendarPage.First().StartDateRange.ToString("yyyy")),
                            AgendaMonth = month,
                        };

                        homeItemDtos.Add(homeItem);
                    }
                };

                return homeItemDtos;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a top-level note folder with a new GUID string id, the caller's Title and
        /// ColorValue, a null parent, a UtcNow creation date and all counters at zero. The returned
        /// DTO is mapped from the local entity; AddAsync's result is only checked for null.
        /// Outcomes: the mapped DTO on success, a blank new HomeItemDTO if AddAsync returns null,
        /// and null on an exception.
        /// </summary>
        public async Task<HomeItemDTO> CreateRootNoteFolder(HomeItemDTO noteFolderHomeItemDTO)
        {
            try
            {
                var rootHomItemNoteFolder = new HomeItemDTO();
                var noteFolderService = _containerService.Resolve<INoteFolderService>();

                var rootNoteFolder = new NoteFolder()
                {
                    Id = Guid.NewGuid().ToString(),
                    Title = noteFolderHomeItemDTO.Title,
                    ParentFolderId = null,
                    CreationDate = DateTimeOffset.UtcNow,
                    DeletedDate = null,
                    Revised = 0,
                    NotActivated = 0,
                    OnRevised = 0,
                    NotRevised = 0,
                    ColorValue = noteFolderHomeItemDTO.ColorValue,
                    NotesCount = 0
                };

                var noteFolderRepository = await noteFolderService.AddAsync(rootNoteFolder);
                if (noteFolderRepository != null)
                {
                    // Mapping the local object means the DTO reflects exactly the values set
                    // above, whatever the repository returned.
                    rootHomItemNoteFolder = _mapperAggregation.Mapper(rootNoteFolder);
                }

                return rootHomItemNoteFolder;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as CreateRootNoteFolder, for card folders, with CardsCount at zero.
        /// </summary>
        public async Task<HomeItemDTO> CreateRootCardFolder(HomeItemDTO cardFolderHomeItemDTO)
        {
            try
            {
                var rootHomItemCardFolder = new HomeItemDTO();
                var cardFolderService = _containerService.Resolve<ICardFolderService>();

                var rootCardFolder = new CardFolder()
                {
                    Id = Guid.NewGuid().ToString(),
                    Title = cardFolderHomeItemDTO.Title,
                    ParentFolderId = null,
                    CreationDate = DateTimeOffset.UtcNow,
                    DeletedDate = null,
                    Revised = 0,
                    NotActivated = 0,
                    OnRevised = 0,
                    NotRevised = 0,
                    ColorValue = cardFolderHomeItemDTO.ColorValue,
                    CardsCount = 0
                };

                var cardFolderRepository = await cardFolderService.AddAsync(rootCardFolder);
                if (cardFolderRepository != null)
                {
                    rootHomItemCardFolder = _mapperAggregation.Mapper(rootCardFolder);
                }

                return rootHomItemCardFolder;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as CreateRootNoteFolder, for flash card folders. The entity here sets only the
        /// Revised and NotRevised counters and FlashCardsCount.
        /// </summary>
        public async Task<HomeItemDTO> CreateRootFlashCardFolder(HomeItemDTO flashCardFolderHomeItemDTO)
        {
            try
            {
                var rootHomItemFlashCardFolder = new HomeItemDTO();
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                var rootFlashCardFolder = new FlashCardFolder()
                {
                    Id = Guid.NewGuid().ToString(),
                    Title = flashCardFolderHomeItemDTO.Title,
                    ParentFolderId = null,
                    CreationDate = DateTimeOffset.UtcNow,
                    DeletedDate = null,
                    Revised = 0,
                    NotRevised = 0,
                    ColorValue = flashCardFolderHomeItemDTO.ColorValue,
                    FlashCardsCount = 0
                };

                var flashCardFolderRepository = await flashCardFolderService.AddAsync(rootFlashCardFolder);
                if (flashCardFolderRepository != null)
                {
                    rootHomItemFlashCardFolder = _mapperAggregation.Mapper(rootFlashCardFolder);
                }

                return rootHomItemFlashCardFolder;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a note subfolder under parenNoteFolder only when the new folder's depth is below
        /// 5. The depth is the parent's ancestor count from GetNoteParentFolderLevel plus one: a
        /// root parent gives depth 1, and a parent with four ancestors gives 5 and is refused.
        /// Returns the mapped DTO, or null when the folder is refused, the level lookup fails,
        /// AddAsync returns null, or an exception occurs.
        /// </summary>
        public async Task<HomeItemDTO> CreateSubNotedFolder(HomeItemDTO homeItemDTO, NoteFolder parenNoteFolder)
        {
            try
            {
                HomeItemDTO subNoteFolderHomeItemCreated = null;
                var noteFolderService = _containerService.Resolve<INoteFolderService>();

                // If the level task yields null, the lifted nullable addition keeps depth null.
                var depth = await GetNoteParentFolderLevel(parenNoteFolder.Id) + 1;
                // A null depth fails this test, so a failed level lookup refuses the creation
                // instead of throwing.
                if (depth != null && depth < 5)
                {
                    var subNoteFolder = new NoteFolder()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Title = homeItemDTO.Title,
                        ParentFolderId = parenNoteFolder.Id,
                        CreationDate = DateTimeOffset.UtcNow,
                        DeletedDate = null,
                        Revised = 0,
                        NotActivated = 0,
                        OnRevised = 0,
                        NotRevised = 0,
                        ColorValue = homeItemDTO.ColorValue,
                        NotesCount = 0
                    };

                    var subNoteFolderRepository = await noteFolderService.AddAsync(subNoteFolder);
                    if (subNoteFolderRepository != null)
                    {
                        subNoteFolderHomeItemCreated = _mapperAggregation.Mapper(subNoteFolder);
                    }
                }

                return subNoteFolderHomeItemCreated;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as CreateSubNotedFolder, for card folders, with the same depth limit of 5.
        /// </summary>
        public async Task<HomeItemDTO> CreateSubCardFolder(HomeItemDTO homeItemDTO, CardFolder parentCardFolder)
        {
            try
            {
                HomeItemDTO subCardFolderHomeItemCreated = null;
                var cardFolderService = _containerService.Resolve<ICardFolderService>();

                var depth = await GetCardParentFolderLevel(parentCardFolder.Id) + 1;
                if (depth != null && depth < 5)
                {
                    var subCardFolder = new CardFolder()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Title = homeItemDTO.Title,
                        ParentFolderId = parentCardFolder.Id,
                        CreationDate = DateTimeOffset.UtcNow,
                        DeletedDate = null,
                        Revised = 0,
                        NotActivated = 0,
                        OnRevised = 0,
                        NotRevised = 0,
                        ColorValue = homeItemDTO.ColorValue,
                        CardsCount = 0
                    };

                    var subCardFolderRepository = await cardFolderService.AddAsync(subCardFolder);
                    if (subCardFolderRepository != null)
                    {
                        subCardFolderHomeItemCreated = _mapperAggregation.Mapper(subCardFolder);
                    }
                }

                return subCardFolderHomeItemCreated;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as CreateSubNotedFolder, for flash card folders, with the same depth limit of 5.
        /// </summary>
        public async Task<HomeItemDTO> CreateSubFlashCardFolder(HomeItemDTO homeItemDTO, FlashCardFolder parentFlashCardFolder)
        {
            try
            {
                HomeItemDTO subFlashCardFolderHomeItemCreated = null;
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                var depth = await GetFlashCardParentFolderLevel(parentFlashCardFolder.Id) + 1;
                if (depth != null && depth < 5)
                {
                    var subFlashCardFolder = new FlashCardFolder()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Title = homeItemDTO.Title,
                        ParentFolderId = parentFlashCardFolder.Id,
                        CreationDate = DateTimeOffset.UtcNow,
                        DeletedDate = null,
                        Revised = 0,
                        NotRevised = 0,
                        ColorValue = homeItemDTO.ColorValue,
                        FlashCardsCount = 0
                    };

                    var subFlashCardFolderRepository = await flashCardFolderService.AddAsync(subFlashCardFolder);
                    if (subFlashCardFolderRepository != null)
                    {
                        subFlashCardFolderHomeItemCreated = _mapperAggregation.Mapper(subFlashCardFolder);
                    }
                }

                return subFlashCardFolderHomeItemCreated;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Counts the ancestors of the given folder by following ParentFolderId upward, one awaited
        /// lookup per step. A root folder gives 0, a child of a root 1, and a grandchild 2. If the
        /// folder itself is not found the result is 0. If an ancestor lookup returns null, the walk
        /// stops at the count reached so far. An exception gives null.
        /// </summary>
        async private Task<int?> GetNoteParentFolderLevel(string noteParentFolderId)
        {
            try
            {
                var level = 0;
                var noteFolderService = _containerService.Resolve<INoteFolderService>();

                var noteParentFolder = await noteFolderService.GetByIdAsync(noteParentFolderId);
                if (noteParentFolder != null)
                {
                    var noteFolderParentId = noteParentFolder.ParentFolderId;
                    var condition = noteFolderParentId != null;

                    while (noteFolderParentId != null && condition)
                    {
                        var tempNoteParentFolder = await noteFolderService.GetByIdAsync(noteFolderParentId);
                        if (tempNoteParentFolder != null)
                        {
                            // Moving to the ancestor's parent id; a null id ends the walk, after
                            // this ancestor has been counted.
                            noteFolderParentId = tempNoteParentFolder.ParentFolderId;
                            condition = noteFolderParentId != null;
                            level++;
                        }
                        else
                        {
                            // A missing ancestor ends the walk without being counted.
                            condition = false;
                        }
                    }
                }

                return level;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the direct subfolders of one note folder as a new list, empty if the service
        /// returns null, or null on an exception.
        /// </summary>
        private List<NoteFolder> ListOfSubNoteFolders(string stratingFolderId)
        {
            try
            {
                var tempListFolder = new List<NoteFolder>();
                var noteFolderService = _containerService.Resolve<INoteFolderService>();

                var listSubNoteFolders = noteFolderService.ListNotOrdereredSubNoteFolders(stratingFolderId);
                if (listSubNoteFolders != null)
                {
                    tempListFolder.AddRange(listSubNoteFolders);
                }

                return tempListFolder;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as ListOfSubNoteFolders, for card folders.
        /// </summary>
        private List<CardFolder> ListOfSubCardFolders(string stratingFolderId)
        {
            try
            {
                var tempListFolder = new List<CardFolder>();
                var cardFolderService = _containerService.Resolve<ICardFolderService>();

                var listSubCardFolders = cardFolderService.ListNotOrdereredSubCardFolders(stratingFolderId);
                if (listSubCardFolders != null)
                {
                    tempListFolder.AddRange(listSubCardFolders);
                }

                return tempListFolder;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as ListOfSubNoteFolders, for flash card folders.
        /// </summary>
        private List<FlashCardFolder> ListOfSubFlashCardFolders(string stratingFolderId)
        {
            try
            {
                var tempListFolder = new List<FlashCardFolder>();
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                var listSubFlashCardFolders = flashCardFolderService.ListNotOrderedSubFlashCardFolders(stratingFolderId);
                if (listSubFlashCardFolders != null)
                {
                    tempListFolder.AddRange(listSubFlashCardFolders);
                }

                return tempListFolder;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same ancestor count as GetNoteParentFolderLevel, for card folders.
        /// </summary>
        async private Task<int?> GetCardParentFolderLevel(string cardParentFolderId)
        {
            try
            {
                var level = 0;
                var cardFolderService = _containerService.Resolve<ICardFolderService>();

                var cardParentFolder = await cardFolderService.GetByIdAsync(cardParentFolderId);
                if (cardParentFolder != null)
                {
                    var cardFolderParentId = cardParentFolder.ParentFolderId;
                    var condition = cardFolderParentId != null;

                    while (cardFolderParentId != null && condition)
                    {
                        var tempCardParentFolder = await cardFolderService.GetByIdAsync(cardFolderParentId);
                        if (tempCardParentFolder != null)
                        {
                            cardFolderParentId = tempCardParentFolder.ParentFolderId;
                            condition = cardFolderParentId != null;
                            level++;
                        }
                        else
                        {
                            condition = false;
                        }
                    }
                }

                return level;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same ancestor count as GetNoteParentFolderLevel, for flash card folders.
        /// </summary>
        async private Task<int?> GetFlashCardParentFolderLevel(string flashCardParentFolderId)
        {
            try
            {
                var level = 0;
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

                var flashCardParentFolder = await flashCardFolderService.GetByIdAsync(flashCardParentFolderId);
                if (flashCardParentFolder != null)
                {
                    var flashCardFolderParentId = flashCardParentFolder.ParentFolderId;
                    var condition = flashCardFolderParentId != null;

                    while (flashCardFolderParentId != null && condition)
                    {
                        var tempFlashCardParentFolder = await flashCardFolderService.GetByIdAsync(flashCardFolderParentId);
                        if (tempFlashCardParentFolder != null)
                        {
                            flashCardFolderParentId = tempFlashCardParentFolder.ParentFolderId;
                            condition = flashCardFolderParentId != null;
                            level++;
                        }
                        else
                        {
                            condition = false;
                        }
                    }
                }

                return level;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Passes the items to ISharedNotesService.DeleteNotes and copies whatever it returns into
        /// the failure list; a null or empty result means no failures. On an exception every input
        /// item is reported as failed.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteNoteHomeItem(IEnumerable<HomeItemDTO> listNoteHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var sharedNotesService = _containerService.Resolve<ISharedNotesService>();

                var noteHomeItemDeleted = await sharedNotesService.DeleteNotes(listNoteHomeItems);
                if (noteHomeItemDeleted != null && noteHomeItemDeleted.Count() > 0)
                {
                    errorList.AddRange(noteHomeItemDeleted);
                };

                return errorList;
            }
            catch (Exception ex)
            {
                return listNoteHomeItems;
            }
        }

        /// <summary>
        /// For each note folder item: looks the folder up, collects its subfolder tree into
        /// listNoteFoldersToDelete, deletes the contents of every collected subfolder, and then
        /// deletes the folder's own contents. Folders are not removed; DeleteNoteFolderContent
        /// marks each one by setting DeletedDate. Items whose folder is not found are returned as
        /// failures, and an exception returns the whole input.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteNoteFolderHomeItem(IEnumerable<HomeItemDTO> listNoteFolderHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var noteFolderService = _containerService.Resolve<INoteFolderService>();
                var noteService = _containerService.Resolve<INoteService>();
                var sharedNotesService = _containerService.Resolve<ISharedNotesService>();

                foreach (var item in listNoteFolderHomeItems)
                {
                    var noteFolder = await noteFolderService.GetByIdAsync(item.HomeItemId);
                    if (noteFolder != null)
                    {
                        // Replaced before each walk because recursiveListOfSubfolder only appends;
                        // keeping the old list would process the previous item's subfolders again.
                        listNoteFoldersToDelete = new List<NoteFolder>();
                        // The folder's own level starts the depth count, so the walk stops at
                        // level 5. A root folder is walked through descendants at levels 1 to 5,
                        // and a folder at level 2 through levels 3 to 5.
                        var depth = await GetNoteParentFolderLevel(noteFolder.Id);
                        recursiveListOfSubfolder(noteFolder, depth);

                        if (listNoteFoldersToDelete != null && listNoteFoldersToDelete.Count() > 0)
                        {
                            foreach (var itenNoteFolder in listNoteFoldersToDelete)
                            {
                                // Subfolders are handled parent before child, in the order the
                                // walk appended them.
                                await DeleteNoteFolderContent(itenNoteFolder);
                            }
                        }

                        // The selected folder itself is handled last, after all collected
                        // subfolders.
                        await DeleteNoteFolderContent(noteFolder);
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
                return listNoteFolderHomeItems;
            }
        }

        /// <summary>
        /// Appends the direct subfolders of noteFolder to listNoteFoldersToDelete, then recurses
        /// into each with depth + 1, stopping once depth reaches 5. Each call appends its whole
        /// batch before descending, so parents precede their children. Example: a folder at depth 0
        /// with children A and B, where A has a child C, gives the list A, B, C. A null depth
        /// collects nothing.
        /// </summary>
        private void recursiveListOfSubfolder(NoteFolder noteFolder, int? depth)
        {
            if (noteFolder != null)
            {
                if (depth < 5 && depth != null)
                {
                    var subFolderList = ListOfSubNoteFolders(noteFolder.Id);
                    listNoteFoldersToDelete.AddRange(subFolderList);

                    if (subFolderList != null)
                    {
                        // depth is a parameter copy, so this increment affects only the calls made
                        // for this folder's children, not the caller's siblings.
                        depth = depth + 1;
                        
                        for (int i = 0; i < subFolderList.Count(); i++)
                        {
                            if (subFolderList[i] != null)
                            {
                                recursiveListOfSubfolder(subFolderList[i], depth);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes one note folder's notes to ISharedNotesService.DeleteNotes, then marks the folder
        /// itself deleted by setting DeletedDate to UtcNow and saving it. Services are resolved on
        /// every call. Returns true when it finishes. Exceptions are not caught here; they
        /// propagate to DeleteNoteFolderHomeItem, which then reports its whole input as failed.
        /// </summary>
        async private Task<bool> DeleteNoteFolderContent(NoteFolder noteFolder)
        {
            ISharedNotesService sharedNotesService = null;
            INoteService noteService = null;
            INoteFolderService noteFolderService = null;

            if (sharedNotesService == null)
            {
                sharedNotesService = _containerService.Resolve<ISharedNotesService>();
            }

            if (noteService == null)
            {
                noteService = _containerService.Resolve<INoteService>();
            }

            if (noteFolderService == null)
            {
                noteFolderService = _containerService.Resolve<INoteFolderService>();
            }

            // Notes are mapped to HomeItemDTOs because DeleteNotes takes the same item type that
            // the public delete methods receive.
            var listNotes = noteService.ListByParentId(noteFolder.Id).ToList();
            if (listNotes != null)
            {
                await sharedNotesService.DeleteNotes(_mapperAggregation.MapperList(listNotes));
            }

            // The folder record is kept and stamped with a deletion time, unlike its notes, which
            // are handed to the delete service.
            noteFolder.DeletedDate = DateTimeOffset.UtcNow;
            
            await noteFolderService.UpdateAsync(noteFolder.Id, noteFolder);

            return true;
        }

        /// <summary>
        /// Same as DeleteNoteHomeItem, through ISharedCardsService.DeleteCards.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteCardHomeItem(IEnumerable<HomeItemDTO> listCardHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var sharedCardsService = _containerService.Resolve<ISharedCardsService>();

                var cardHomeItemDeleted = await sharedCardsService.DeleteCards(listCardHomeItems);
                if (cardHomeItemDeleted != null && cardHomeItemDeleted.Count() > 0)
                {
                    errorList.AddRange(cardHomeItemDeleted);
                };

                return errorList;
            }
            catch (Exception)
            {
                return listCardHomeItems;
            }
        }

        /// <summary>
        /// Same steps as DeleteNoteFolderHomeItem, for card folders: contents of the collected
        /// subfolders first, then the selected folder.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteCardFolderHomeItem(IEnumerable<HomeItemDTO> listCardFolderHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var cardFolderService = _containerService.Resolve<ICardFolderService>();
                var cardService = _containerService.Resolve<ICardService>();
                var sharedCardsService = _containerService.Resolve<ISharedCardsService>();

                foreach (var item in listCardFolderHomeItems)
                {
                    var cardFolder = await cardFolderService.GetByIdAsync(item.HomeItemId);
                    if (cardFolder != null)
                    {
                        listCardFoldersToDelete = new List<CardFolder>();
                        // Depth starts at the folder's own level, giving the same level-5 limit as
                        // for note folders.
                        var depth = await GetCardParentFolderLevel(cardFolder.Id);
                        recursiveListOfSubfolder(cardFolder, depth);

                        if (listCardFoldersToDelete != null && listCardFoldersToDelete.Count() > 0)
                        {
                            foreach (var itenCardFolder in listCardFoldersToDelete)
                            {
                                await DeleteCardFolderContent(itenCardFolder);
                            }
                        }

                        await DeleteCardFolderContent(cardFolder);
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
                return listCardFolderHomeItems;
            }
        }

        /// <summary>
        /// Card folder version of the note folder walk: batches are appended before recursing, with
        /// the same depth limit of 5.
        /// </summary>
        private void recursiveListOfSubfolder(CardFolder cardFolder, int? depth)
        {
            if (cardFolder != null)
            {
                if (depth < 5 && depth != null)
                {
                    var subFolderList = ListOfSubCardFolders(cardFolder.Id);
                    listCardFoldersToDelete.AddRange(subFolderList);

                    if (subFolderList != null)
                    {
                        depth = depth + 1;

                        for (int i = 0; i < subFolderList.Count(); i++)
                        {
                            if (subFolderList[i] != null)
                            {
                                recursiveListOfSubfolder(subFolderList[i], depth);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Card folder version of DeleteNoteFolderContent: passes the folder's cards to
        /// DeleteCards, then sets DeletedDate and saves the folder. It returns true when done and
        /// lets exceptions propagate.
        /// </summary>
        async private Task<bool> DeleteCardFolderContent(CardFolder cardFolder)
        {
            ISharedCardsService sharedCardsService = null;
            ICardService cardService = null;
            ICardFolderService cardFolderService = null;

            if (sharedCardsService == null)
            {
                sharedCardsService = _containerService.Resolve<ISharedCardsService>();
            }

            if (cardService == null)
            {
                cardService = _containerService.Resolve<ICardService>();
            }

            if (cardFolderService == null)
            {
                cardFolderService = _containerService.Resolve<ICardFolderService>();
            }

            var listCards = cardService.ListByParentId(cardFolder.Id).ToList();
            if (listCards != null)
            {
                await sharedCardsService.DeleteCards(_mapperAggregation.MapperList(listCards));
            }

            cardFolder.DeletedDate = DateTimeOffset.UtcNow;

            await cardFolderService.UpdateAsync(cardFolder.Id, cardFolder);

            return true;
        }

        /// <summary>
        /// Same as DeleteNoteHomeItem, through ISharedFlashCardsService.DeleteFlashCardAsync.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteFlashCardHomeItem(IEnumerable<HomeItemDTO> listFlashCardHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var sharedFlashCardsService = _containerService.Resolve<ISharedFlashCardsService>();

                var flashCardHomeItemDeleted = await sharedFlashCardsService.DeleteFlashCardAsync(listFlashCardHomeItems);
                if (flashCardHomeItemDeleted != null && flashCardHomeItemDeleted.Count() > 0)
                {
                    errorList.AddRange(flashCardHomeItemDeleted);
                };

                return errorList;
            }
            catch (Exception)
            {
                return listFlashCardHomeItems;
            }
        }

        /// <summary>
        /// Same steps as DeleteCardFolderHomeItem, for flash card folders. Each folder, collected
        /// subfolders first and the selected one last, also has its reminder removed when it
        /// carries an AlertId.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteFlashCardFolderHomeItem(IEnumerable<HomeItemDTO> listFlashCardFolderHomeItems)
        {
            try
            {
                var sharedReminderService = _containerService.Resolve<ISharedReminderService>();

                var errorList = new List<HomeItemDTO>();
                var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();                
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var sharedCardsService = _containerService.Resolve<ISharedCardsService>();

                foreach (var item in listFlashCardFolderHomeItems)
                {
                    var flashCardFolder = await flashCardFolderService.GetByIdAsync(item.HomeItemId);
                    if (flashCardFolder != null)
                    {
                        listFlashCardFoldersToDelete = new List<FlashCardFolder>();
                        var depth = await GetFlashCardParentFolderLevel(flashCardFolder.Id);
                        recursiveListOfSubfolder(flashCardFolder, depth);

                        if (listFlashCardFoldersToDelete != null && listFlashCardFoldersToDelete.Count() > 0)
                        {
                            foreach (var itenFlashCardFolder in listFlashCardFoldersToDelete)
                            {
                                await DeleteFlashCardFolderContent(itenFlashCardFolder);

                                // A reminder is removed only for a folder with an AlertId. It is
                                // removed through ISharedReminderService by folder id, after the
                                // folder's flash cards are deleted and the folder is marked
                                // deleted.
                                if (itenFlashCardFolder.AlertId != null)
                                {
                                    await sharedReminderService.DeleteFlashCardFolderReminder(itenFlashCardFolder.Id);
                                }
                            }
                        }

                        await DeleteFlashCardFolderContent(flashCardFolder);

                        if (flashCardFolder.AlertId != null)
                        {
                            await sharedReminderService.DeleteFlashCardFolderReminder(flashCardFolder.Id);
                        }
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
                return listFlashCardFolderHomeItems;
            }
        }

        /// <summary>
        /// Flash card folder version of the subfolder walk, with the same batch-then-recurse order
        /// and depth limit of 5.
        /// </summary>
        private void recursiveListOfSubfolder(FlashCardFolder flashCardFolder, int? depth)
        {
            if (flashCardFolder != null)
            {
                if (depth < 5 && depth != null)
                {
                    var subFolderList = ListOfSubFlashCardFolders(flashCardFolder.Id);
                    listFlashCardFoldersToDelete.AddRange(subFolderList);

                    if (subFolderList != null)
                    {
                        depth = depth + 1;

                        for (int i = 0; i < subFolderList.Count(); i++)
                        {
                            if (subFolderList[i] != null)
                            {
                                recursiveListOfSubfolder(subFolderList[i], depth);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flash card folder version of DeleteNoteFolderContent: passes the folder's flash cards to
        /// DeleteFlashCardAsync, then sets DeletedDate and saves the folder. Its AlertId is left
        /// for the caller to handle.
        /// </summary>
        async private Task<bool> DeleteFlashCardFolderContent(FlashCardFolder flashCardFolder)
        {
            ISharedFlashCardsService sharedFlashCardsService = null;
            IFlashCardService flashCardService = null;
            IFlashCardFolderService flasCardFolderService = null;

            if (sharedFlashCardsService == null)
            {
                sharedFlashCardsService = _containerService.Resolve<ISharedFlashCardsService>();
            }
            if (flashCardService == null)
            {
                flashCardService = _containerService.Resolve<IFlashCardService>();
            }
            if (flasCardFolderService == null)
            {
                flasCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
            }

            var listCards = flashCardService.ListByParentId(flashCardFolder.Id).ToList();
            if (listCards != null)
            {
                await sharedFlashCardsService.DeleteFlashCardAsync(_mapperAggregation.MapperList(listCards));
            }

            flashCardFolder.DeletedDate = DateTimeOffset.UtcNow;

            await flasCardFolderService.UpdateAsync(flashCardFolder.Id, flashCardFolder);

            return true;
        }

        /// <summary>
        /// Looks up each memo page by HomeItemId; pages that are not found become failures at once.
        /// The found pages are deleted in one DeleteMemo call, and any pages it returns are mapped
        /// back to HomeItemDTOs and added to the failures. An exception reports the whole input as
        /// failed.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteMemoHomeItem(IEnumerable<HomeItemDTO> listMemoHomeItems)
        {
            try
            {
                var errorList = new List<HomeItemDTO>();
                var memoPageDTOs = new List<MemoPage>();
                var memoPageService = _containerService.Resolve<IMemoPageService>();
                var sharedMemoService = _containerService.Resolve<ISharedMemoService>();

                foreach (var memoHomeItem in listMemoHomeItems)
                {
                    var memoPageDTO = await memoPageService.GetByIdAsync(memoHomeItem.HomeItemId);
                    if (memoPageDTO != null)
                    {
                        memoPageDTOs.Add(memoPageDTO);
                    }
                    else
                    {
                        errorList.Add(memoHomeItem);
                    }
                }

                // Skipping the call when nothing was found avoids a DeleteMemo call with an empty
                // list.
                if (memoPageDTOs.Count()>0)
                {
                    // ToList<MemoPageDTO> widens each MemoPage to MemoPageDTO, the element type
                    // DeleteMemo takes.
                    var memoHomeItemDeleted = await sharedMemoService.DeleteMemo(memoPageDTOs.ToList<MemoPageDTO>());
                    if (memoHomeItemDeleted != null && memoHomeItemDeleted.Count() > 0)
                    {
                        errorList.AddRange(_mapperAggregation.MapperList(memoHomeItemDeleted));
                    }
                };                

                return errorList;
            }
            catch (Exception ex)
            {
                return listMemoHomeItems;
            }
        }

        /// <summary>
        /// For each SharedItemDTO, loads the sharing document by Id and deletes it together with
        /// its child records. Items that are not found, or whose deletion returns false, become
        /// failures. Unlike the other batch deletes, an exception here returns null instead of the
        /// input list.
        /// </summary>
        public async Task<IEnumerable<SharedItemDTO>> DeleteSharingDocumentHomeItem(IEnumerable<SharedItemDTO> listSharingDocument)
        {
            try
            {
                var errorList = new List<SharedItemDTO>();
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();

                foreach (var sharedItem in listSharingDocument)
                {
                    var sharingDocumentDTO = await sharingDocumentService.GetByIdAsync(sharedItem.Id);
                    if (sharingDocumentDTO != null)
                    {
                        var sharedDocumentDeleted = await DeleteListOfSharedItemDTO(sharingDocumentDTO, sharingDocumentService);
                        // A false result means DeleteListOfSharedItemDTO caught an exception,
                        // possibly after some child records were already deleted.
                        if (sharedDocumentDeleted != true)
                        {
                            errorList.Add(sharedItem);
                        };
                    }
                    else
                    {
                        errorList.Add(sharedItem);
                    }
                }

                return errorList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes a sharing document record according to its TableType. Note, Card and FlashCard
        /// first delete their child page records (NotePage, CardPage, FlashCardPage) and then the
        /// parent. FlashCardDeck goes two levels down. Memo and the zip, calendar page, image and
        /// document types delete the record and then clean the zip folder. Any other TableType
        /// deletes nothing and still returns true; an exception returns false.
        /// </summary>
        private async Task<bool> DeleteListOfSharedItemDTO(SharingDocument sharingDocument, ISharingDocumentService sharingDocumentService)
        {
            try
            {
                switch (sharingDocument.TableType)
                {
                    case TableTypeDef.Note:
                        // Children are deleted one at a time, each awaited, before the parent
                        // record, so no child record outlives its parent when the loop completes.
                        var noteChilds =  sharingDocumentService.ListOrderedByParentId(sharingDocument.Id, TableTypeDef.NotePage);
                        foreach (var noteChild in noteChilds)
                        {
                            await sharingDocumentService.DeleteAsync(noteChild.Id);
                        }
                        await sharingDocumentService.DeleteAsync(sharingDocument.Id);
                        break;
                    case TableTypeDef.Card:
                        var cardChilds =  sharingDocumentService.ListOrderedByParentId(sharingDocument.Id, TableTypeDef.CardPage);
                        foreach (var cardChild in cardChilds)
                        {
                            await sharingDocumentService.DeleteAsync(cardChild.Id);
                        }
                        await sharingDocumentService.DeleteAsync(sharingDocument.Id);
                        break;
                    case TableTypeDef.FlashCard:
                        var flashCardChilds = sharingDocumentService.ListOrderedByParentId(sharingDocument.Id, TableTypeDef.FlashCardPage);
                        foreach (var flashCardChild in flashCardChilds)
                        {
                            await sharingDocumentService.DeleteAsync(flashCardChild.Id);
                        }
                        await sharingDocumentService.DeleteAsync(sharingDocument.Id);
                        break;
                    case TableTypeDef.FlashCardDeck:
                        // Two-level order: for each flash card, its pages, then the card; the deck
                        // record is deleted last.
                        var flashCards = sharingDocumentService.ListOrderedByParentId(sharingDocument.Id, TableTypeDef.FlashCard);
                        foreach (var flashCard in flashCards)
                        {
                            var flashCardPages = sharingDocumentService.ListOrderedByParentId(flashCard.Id, TableTypeDef.FlashCardPage);
                            foreach (var flashCardPage in flashCardPages)
                            {
                                await sharingDocumentService.DeleteAsync(flashCardPage.Id);
                            }
                            await sharingDocumentService.DeleteAsync(flashCard.Id);
                        }
                        await sharingDocumentService.DeleteAsync(sharingDocument.Id);
                        break;
                    case TableTypeDef.Memo:
                        await sharingDocumentService.DeleteAsync(sharingDocument.Id);
                        // Runs after the record deletion succeeds; the folder to clean is
                        // identified by the document's BlobImageId.
                        _fileAggregation.CleanShareZipFolder(sharingDocument.BlobImageId);
                        break;
                    // Calendar pages, images, documents and the zipped notes, cards and flash cards
                    // share the memo handling: delete the record, then clean the zip folder keyed
                    // by BlobImageId.
                    case TableTypeDef.NoteZip:
                    case TableTypeDef.CardZip:
                    case TableTypeDef.FlashCardZip:
                    case TableTypeDef.FlashCardFolderZip:
                    case TableTypeDef.CalendarPage:
                    case TableTypeDef.Image:
                    case TableTypeDef.Document:
                        await sharingDocumentService.DeleteAsync(sharingDocument.Id);
                        _fileAggregation.CleanShareZipFolder(sharingDocument.BlobImageId);
                        break;
                    // Unlisted table types leave the record in place but still count as success.
                    default:
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a two-element array: [0] is the newest CreationDate and [1] the newest
        /// LastUpdatedDate in the sequence, possibly from different items. Example: two items with
        /// creation times t1 &lt; t3 and update times t4 &gt; t2 give [t3, t4]. The sequence must
        /// not be empty, because with no elements the nullable stays null and .Value throws
        /// InvalidOperationException. Each call sorts the sequence twice.
        /// </summary>
        private DateTimeOffset[] ListLastUpdatedDateAndCreationDate(IEnumerable<CalendarPage> calendarPageList)
        {
            var arrayDateTimeOffset = new DateTimeOffset[2];
            DateTimeOffset? firstCreationDate = null;
            var orderByCreationDate = calendarPageList.OrderByDescending(p => p.CreationDate);
            if (orderByCreationDate != null && orderByCreationDate.Count() > 0)
            {
                firstCreationDate = orderByCreationDate.First().CreationDate;
            }
            arrayDateTimeOffset[0] = firstCreationDate.Value;

            DateTimeOffset? firstLastUpdatedDate = null;
            var orderByLastUpdatedDate = calendarPageList.OrderByDescending(p => p.LastUpdatedDate);
            if (orderByLastUpdatedDate != null && orderByLastUpdatedDate.Count() > 0)
            {
                firstLastUpdatedDate = orderByLastUpdatedDate.First().LastUpdatedDate;
            }
            arrayDateTimeOffset[1] = firstLastUpdatedDate.Value;

            return arrayDateTimeOffset;
        }

        /// <summary>
        /// Same as the CalendarPage overload, for notes. UnfilledHomeItemDTO calls it only after
        /// checking that the list is non-empty.
        /// </summary>
        private DateTimeOffset[] ListLastUpdatedDateAndCreationDate(IEnumerable<Note> notesList)
        {
            var arrayDateTimeOffset = new DateTimeOffset[2];
            DateTimeOffset? firstCreationDate = null;
            var orderByCreationDate = notesList.OrderByDescending(p => p.CreationDate);
            if (orderByCreationDate != null && orderByCreationDate.Count() > 0)
            {
                firstCreationDate = orderByCreationDate.First().CreationDate;
            }
            arrayDateTimeOffset[0] = firstCreationDate.Value;

            DateTimeOffset? firstLastUpdatedDate = null;
            var orderByLastUpdatedDate = notesList.OrderByDescending(p => p.LastUpdatedDate);
            if (orderByLastUpdatedDate != null && orderByLastUpdatedDate.Count() > 0)
            {
                firstLastUpdatedDate = orderByLastUpdatedDate.First().LastUpdatedDate;
            }
            arrayDateTimeOffset[1] = firstLastUpdatedDate.Value;

            return arrayDateTimeOffset;
        }
        /// <summary>
        /// Same as the CalendarPage overload, for note pages.
        /// </summary>
        private DateTimeOffset[] ListLastUpdatedDateAndCreationDate(IEnumerable<NotePage> notePages)
        {
            var arrayDateTimeOffset = new DateTimeOffset[2];
            DateTimeOffset? firstCreationDate = null;
            var orderByCreationDate = notePages.OrderByDescending(p => p.CreationDate);
            if (orderByCreationDate != null && orderByCreationDate.Count() > 0)
            {
                firstCreationDate = orderByCreationDate.First().CreationDate;
            }
            arrayDateTimeOffset[0] = firstCreationDate.Value;

            DateTimeOffset? firstLastUpdatedDate = null;
            var orderByLastUpdatedDate = notePages.OrderByDescending(p => p.LastUpdatedDate);
            if (orderByLastUpdatedDate != null && orderByLastUpdatedDate.Count() > 0)
            {
                firstLastUpdatedDate = orderByLastUpdatedDate.First().LastUpdatedDate;
            }
            arrayDateTimeOffset[1] = firstLastUpdatedDate.Value;

            return arrayDateTimeOffset;
        }
        /// <summary>
        /// Same as the CalendarPage overload, for memo pages.
        /// </summary>
        private DateTimeOffset[] ListLastUpdatedDateAndCreationDate(IEnumerable<MemoPage> memoPages)
        {
            var arrayDateTimeOffset = new DateTimeOffset[2];
            DateTimeOffset? firstCreationDate = null;
            var orderByCreationDate = memoPages.OrderByDescending(p => p.CreationDate);
            if (orderByCreationDate != null && orderByCreationDate.Count() > 0)
            {
                firstCreationDate = orderByCreationDate.First().CreationDate;
            }
            arrayDateTimeOffset[0] = firstCreationDate.Value;

            DateTimeOffset? firstLastUpdatedDate = null;
            var orderByLastUpdatedDate = memoPages.OrderByDescending(p => p.LastUpdatedDate);
            if (orderByLastUpdatedDate != null && orderByLastUpdatedDate.Count() > 0)
            {
                firstLastUpdatedDate = orderByLastUpdatedDate.First().LastUpdatedDate;
            }
            arrayDateTimeOffset[1] = firstLastUpdatedDate.Value;

            return arrayDateTimeOffset;
        }
        /// <summary>
        /// Same as the CalendarPage overload, for cards. UnfilledHomeItemDTO calls it only with a
        /// non-empty list.
        /// </summary>
        private DateTimeOffset[] ListLastUpdatedDateAndCreationDate(IEnumerable<Card> cardsList)
        {
            var arrayDateTimeOffset = new DateTimeOffset[2];
            DateTimeOffset? firstCreationDate = null;
            var orderByCreationDate = cardsList.OrderByDescending(p => p.CreationDate);
            if (orderByCreationDate != null && orderByCreationDate.Count() > 0)
            {
                firstCreationDate = orderByCreationDate.First().CreationDate;
            }
            arrayDateTimeOffset[0] = firstCreationDate.Value;

            DateTimeOffset? firstLastUpdatedDate = null;
            var orderByLastUpdatedDate = cardsList.OrderByDescending(p => p.LastUpdatedDate);
            if (orderByLastUpdatedDate != null && orderByLastUpdatedDate.Count() > 0)
            {
                firstLastUpdatedDate = orderByLastUpdatedDate.First().LastUpdatedDate;
            }
            arrayDateTimeOffset[1] = firstLastUpdatedDate.Value;

            return arrayDateTimeOffset;
        }
        /// <summary>
        /// Same as the CalendarPage overload, for card pages.
        /// </summary>
        private DateTimeOffset[] ListLastUpdatedDateAndCreationDate(IEnumerable<CardPage> cardPages)
        {
            var arrayDateTimeOffset = new DateTimeOffset[2];
            DateTimeOffset? firstCreationDate = null;
            var orderByCreationDate = cardPages.OrderByDescending(p => p.CreationDate);
            if (orderByCreationDate != null && orderByCreationDate.Count() > 0)
            {
                firstCreationDate = orderByCreationDate.First().CreationDate;
            }
            arrayDateTimeOffset[0] = firstCreationDate.Value;

            DateTimeOffset? firstLastUpdatedDate = null;
            var orderByLastUpdatedDate = cardPages.OrderByDescending(p => p.LastUpdatedDate);
            if (orderByLastUpdatedDate != null && orderByLastUpdatedDate.Count() > 0)
            {
                firstLastUpdatedDate = orderByLastUpdatedDate.First().LastUpdatedDate;
            }
            arrayDateTimeOffset[1] = firstLastUpdatedDate.Value;

            return arrayDateTimeOffset;
        }
        /// <summary>
        /// Same as the CalendarPage overload, for flash cards. UnfilledHomeItemDTO calls it only
        /// with a non-empty list.
        /// </summary>
        private DateTimeOffset[] ListLastUpdatedDateAndCreationDate(IEnumerable<FlashCard> flashCardsList)
        {
            var arrayDateTimeOffset = new DateTimeOffset[2];
            DateTimeOffset? firstCreationDate = null;
            var orderByCreationDate = flashCardsList.OrderByDescending(p => p.CreationDate);
            if (orderByCreationDate != null && orderByCreationDate.Count() > 0)
            {
                firstCreationDate = orderByCreationDate.First().CreationDate;
            }
            arrayDateTimeOffset[0] = firstCreationDate.Value;

            DateTimeOffset? firstLastUpdatedDate = null;
            var orderByLastUpdatedDate = flashCardsList.OrderByDescending(p => p.LastUpdatedDate);
            if (orderByLastUpdatedDate != null && orderByLastUpdatedDate.Count() > 0)
            {
                firstLastUpdatedDate = orderByLastUpdatedDate.First().LastUpdatedDate;
            }
            arrayDateTimeOffset[1] = firstLastUpdatedDate.Value;

            return arrayDateTimeOffset;
        }
        /// <summary>
        /// Same as the CalendarPage overload, for flash card pages.
        /// </summary>
        private DateTimeOffset[] ListLastUpdatedDateAndCreationDate(IEnumerable<FlashCardPage> flashCardPages)
        {
            var arrayDateTimeOffset = new DateTimeOffset[2];
            DateTimeOffset? firstCreationDate = null;
            var orderByCreationDate = flashCardPages.OrderByDescending(p => p.CreationDate);
            if (orderByCreationDate != null && orderByCreationDate.Count() > 0)
            {
                firstCreationDate = orderByCreationDate.First().CreationDate;
            }
            arrayDateTimeOffset[0] = firstCreationDate.Value;

            DateTimeOffset? firstLastUpdatedDate = null;
            var orderByLastUpdatedDate = flashCardPages.OrderByDescending(p => p.LastUpdatedDate);
            if (orderByLastUpdatedDate != null && orderByLastUpdatedDate.Count() > 0)
            {
                firstLastUpdatedDate = orderByLastUpdatedDate.First().LastUpdatedDate;
            }
            arrayDateTimeOffset[1] = firstLastUpdatedDate.Value;

            return arrayDateTimeOffset;
        }

        /// <summary>
        /// For each flash card HomeItemDTO, loads its pages with ListOrderedByPageFromParentId(id,
        /// trash) and stores them in FlashCardsPages ordered by IsBack, fronts (false) before backs
        /// (true). OrderBy is stable, so pages keep the service's order within each side: service
        /// order back1, front1, front2 becomes front1, front2, back1. When the service returns
        /// null, FlashCardsPages keeps its previous value. The same sequence is returned, with the
        /// properties set on the DTOs it yielded.
        /// </summary>
        public IEnumerable<HomeItemDTO> AddPagesToListOfFlashCardHomeItem(IEnumerable<HomeItemDTO> listFlashCardHomeItem, bool trash = false)
        {
            var flashCardPageService = _containerService.Resolve<IFlashCardPageService>();

            foreach (var homeItemDto in listFlashCardHomeItem)
            {
                var pages = flashCardPageService.ListOrderedByPageFromParentId(homeItemDto.HomeItemId, trash);
                if (pages != null)
                {
                    // ToList<FlashCardPageDTO> types the stored list as FlashCardPageDTO, whatever
                    // the page element type the service returns.
                    homeItemDto.FlashCardsPages = pages.OrderBy(x => x.IsBack).ToList<FlashCardPageDTO>();
                }
            }

            return listFlashCardHomeItem;
        }
        /// <summary>
        /// Single-item version of the method above, with the same trash flag, the same
        /// fronts-before-backs order and the same handling of a null page list.
        /// </summary>
        public HomeItemDTO AddPagesToListOfFlashCardHomeItem(HomeItemDTO flashCardHomeItem, bool trash = false)
        {
            var flashCardPageService = _containerService.Resolve<IFlashCardPageService>();

            var pages = flashCardPageService.ListOrderedByPageFromParentId(flashCardHomeItem.HomeItemId, trash);
            if (pages != null)
            {
                flashCardHomeItem.FlashCardsPages = pages.OrderBy(x => x.IsBack).ToList<FlashCardPageDTO>();
            }            

            return flashCardHomeItem;
        }
    }
}
