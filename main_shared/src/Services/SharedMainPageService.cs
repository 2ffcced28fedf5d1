/*
 * Routes home-screen requests by item type: creating, listing, finding parents, deleting, moving,
 * renaming, recolouring and counting. Per-type services are resolved from a DryIoc container on
 * each call. Entities loaded by id become HomeItemDTO or SharedItemDTO values through
 * MapperAggregation. Folder contents, fixed entries, deletions, reminders and recent lists come
 * from HomeItemAggregation. Shared-with-me documents are split by TableType and expanded by the
 * private ListSharedItemDtos, which may read or first download a zip. The count methods chain, and
 * the container and three aggregations are the only state kept between calls.
 */
using DryIoc;
using http_shared.Domain.Services;
using main_shared.Aggregations;
using main_shared.Domain.Aggregations;
using main_shared.Domain.Models.Sharing;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using mixpanel_shared.Domain.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Services;
using sync_shared.Domain.Services.Blobs;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Attributes = main_shared.ModelsDTO.Attributes;

namespace main_shared.Services
{
    /// <summary>
    /// Home-screen service that routes each request by item type to the per-type services in the
    /// container. Public methods catch every exception and return null, 0, false or an error list
    /// instead, so callers must check what comes back.
    /// </summary>
    public class SharedMainPageService : Domain.Services.ISharedMainPageService
    {
        /// <summary>
        /// The container is the only injected dependency. Every per-type service, the analytics
        /// service and the translation service are resolved from it inside each method rather than
        /// stored, so each call uses whatever the container returns at that moment.
        /// </summary>
        private readonly IContainer _containerService;
        /// <summary>
        /// Turns domain entities, sharing documents and lists of them into DTOs. The overload used
        /// is picked by the argument's compile-time type, for example Note, CardFolder or
        /// SharingDocument.
        /// </summary>
        private readonly IMapperAggregation _mapperAggregation;
        /// <summary>
        /// Supplies root and sub-folder creation, folder contents, the fixed home entries, batch
        /// deletions, reminder lists and the recent lists that the public methods merge.
        /// </summary>
        private readonly IHomeItemAggregation _homeItemAggregation;
        /// <summary>
        /// Handles the moves out of shared-with-me. ListSharedItemDtos also uses it to turn
        /// flashcard page sharing documents into JSON pages before choosing front and back images.
        /// </summary>
        private readonly IMoveSharedItemAggregation _moveSharedItemAggregation;

        /// <summary>
        /// The aggregations are built once per service instance and share the same container, so
        /// they resolve the same registrations as this class.
        /// </summary>
        public SharedMainPageService(IContainer containerService)
        {
            _containerService = containerService;
            // MapperAggregation takes no constructor argument, unlike the two aggregations below
            // that receive the container.
            _mapperAggregation = new MapperAggregation();
            _homeItemAggregation = new HomeItemAggregation(_containerService);
            _moveSharedItemAggregation = new MoveSharedItemAggregation(_containerService);
        }
        /// <summary>
        /// Creates a root folder of the given type. Null input returns null. Types other than the
        /// three folder kinds, or a failed creation, return null.
        /// </summary>
        public async Task<HomeItemDTO> CreateHomeItem(HomeItemDTO item)
        {
            // Stays null unless one of the three folder cases gets a non-null result from the
            // aggregation, so any other HomeTypeDef ends up returning null.
            HomeItemDTO createdHomeItemDTO = null;
            // This is resolved outside the try, so a missing analytics registration throws to the
            // caller instead of returning null.
            var analyticService = _containerService.Resolve<IAnalyticService>();
            // The analytics calls sit inside this try, so a throw from TrackFolderCreate is turned
            // into a null result just like a failed creation.
            try
            {
                if(item == null)
                {
                    return item;
                }
                // The switch picks which root-folder factory runs. For example, a NoteFolder item
                // tracks "Notes" and calls CreateRootNoteFolder. A Note or MemoPage item matches
                // no case and returns null without any tracking.
                switch (item.HomeTypeDef)
                {
                    case Attributes.HomeItemType.NoteFolder:
                        // Tracking happens before creation, so it is recorded even if the creation
                        // returns null. The true flag marks a root folder; CreateSubHomeItem
                        // passes false.
                        analyticService.TrackFolderCreate("Notes", true);
                        // The incoming DTO is passed whole, so the aggregation reads the title and
                        // any other fields it needs from it.
                        var noteFolderItemcreationRequest = await _homeItemAggregation.CreateRootNoteFolder(item);
                        if (noteFolderItemcreationRequest != null)
                        {
                            createdHomeItemDTO = noteFolderItemcreationRequest;
                        }
                        break;
                    case Attributes.HomeItemType.CardFolder:
                        // Card folders are reported to analytics under the "Index Cards" label,
                        // the same label used for card renames and moves further down.
                        analyticService.TrackFolderCreate("Index Cards", true);
                        // A non-null result from the card-folder factory replaces the null
                        // default; a null one leaves it in place.
                        var cardFolderItemcreationRequest = await _homeItemAggregation.CreateRootCardFolder(item);
                        if (cardFolderItemcreationRequest != null)
                        {
                            createdHomeItemDTO = cardFolderItemcreationRequest;
                        }
                        break;
                    case Attributes.HomeItemType.FlashCardFolder:
                        // Flashcard folders use the "Flashcards" label with the root flag,
                        // mirroring the other two cases.
                        analyticService.TrackFolderCreate("Flashcards", true);
                        // The flashcard-folder factory receives the same DTO and its result is
                        // returned unchanged when it is not null.
                        var flashCardFolderItemcreationRequest = await _homeItemAggregation.CreateRootFlashCardFolder(item);
                        if (flashCardFolderItemcreationRequest != null)
                        {
                            createdHomeItemDTO = flashCardFolderItemcreationRequest;
                        }
                        break;

                }
                // An unknown type, a null factory result and a caught exception all return null,
                // so callers cannot tell these outcomes apart from the value alone.
                return createdHomeItemDTO;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a sub-folder under parentItemId. The parent is looked up with the service of the
        /// same folder type, so a parent of another kind, or a missing one, yields null.
        /// </summary>
        public async Task<HomeItemDTO> CreateSubHomeItem(HomeItemDTO item, string parentItemId)
        {
            try
            {
                // The null default covers an unknown type, a parent id that is not found and a
                // null creation result alike.
                HomeItemDTO subHomeItemCreated = null;
                // Unlike CreateHomeItem, the analytics service is resolved inside the try here, so
                // a missing registration returns null instead of throwing.
                var analyticService = _containerService.Resolve<IAnalyticService>();
                // A null item throws here and is caught, so it returns null.
                switch (item.HomeTypeDef)
                {
                    case Attributes.HomeItemType.NoteFolder:
                        // Tracking runs before the parent lookup as well as before creation, so a
                        // parentItemId that matches nothing is still counted as a folder creation.
                        analyticService.TrackFolderCreate("Notes", false);
                        // The note folder service is resolved only in this case, so card or
                        // flashcard requests never need a note folder registration.
                        var noteFolderService = _containerService.Resolve<INoteFolderService>();
                        // The parent is loaded as an entity and passed to the aggregation, which
                        // receives the full NoteFolder rather than just its id.
                        NoteFolder noteFolderDTO = await noteFolderService.GetByIdAsync(parentItemId);
                        if (noteFolderDTO != null)
                        {
                            // Creation is attempted only after the parent exists. A parentItemId
                            // that matches no note folder gives null without calling the
                            // aggregation.
                            var subNoteFolderItemPostResult = await _homeItemAggregation.CreateSubNotedFolder(item, noteFolderDTO);
                            if (subNoteFolderItemPostResult != null)
                            {
                                subHomeItemCreated = subNoteFolderItemPostResult;
                            }
                        }
                        break;
                    case Attributes.HomeItemType.CardFolder:
                        // Card sub-folders follow the same order: track, resolve, load the parent
                        // by id, then create.
                        analyticService.TrackFolderCreate("Index Cards", false);
                        var cardFolderService = _containerService.Resolve<ICardFolderService>();
                        // The parent is looked up in the card folder service only, so the id must
                        // belong to a card folder.
                        CardFolder cardFolderDTO = await cardFolderService.GetByIdAsync(parentItemId);
                        if (cardFolderDTO != null)
                        {
                            // The aggregation gets both the new item DTO and the loaded CardFolder
                            // entity.
                            var subCardFolderItemPostResult = await _homeItemAggregation.CreateSubCardFolder(item, cardFolderDTO);
                            if (subCardFolderItemPostResult != null)
                            {
                                subHomeItemCreated = subCardFolderItemPostResult;
                            }
                        }
                        break;
                    case Attributes.HomeItemType.FlashCardFolder:
                        // Flashcard sub-folders are tracked under "Flashcards" with the root flag
                        // false, so analytics can tell them apart from root creations.
                        analyticService.TrackFolderCreate("Flashcards", false);
                        var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
                        // A missing flashcard-folder parent skips creation and leaves the null
                        // default.
                        FlashCardFolder flashCardFolderDTO = await flashCardFolderService.GetByIdAsync(parentItemId);
                        if (flashCardFolderDTO != null)
                        {
                            // The non-null result of CreateSubFlashCardFolder becomes the return
                            // value.
                            var subFlashCardFolderItemPostResult = await _homeItemAggregation.CreateSubFlashCardFolder(item, flashCardFolderDTO);
                            if (subFlashCardFolderItemPostResult != null)
                            {
                                subHomeItemCreated = subFlashCardFolderItemPostResult;
                            }
                        }
                        break;
                }
                // A type without a case, such as Note or FlashCardDeck, falls through the switch
                // and returns the null default.
                return subHomeItemCreated;
            }
            catch (Exception)
            {
                return null;
            }

        }
        /// <summary>
        /// Gathers root folders of each kind plus the fixed memo, unfiled, shared, diary and
        /// reminders entries, sorted by CreationDate with the newest first.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListOfAllHomeItems()
        {
            // Declared before the try so the catch can still hand back the entries collected up to
            // the failure.
            var listAllHomeItems = new List<HomeItemDTO>();
            try
            {
                // The three folder listings are synchronous calls returning collections. A null
                // from any of them skips that kind and the rest are still gathered.
                var listAllNoteFolders = _homeItemAggregation.ListParentNoteFolder();
                if (listAllNoteFolders != null)
                {
                    listAllHomeItems.AddRange(listAllNoteFolders);
                }
                // Flashcard folders are added between note and card folders, but the final sort by
                // CreationDate replaces this insertion order.
                var listAllFlashCardFolders = _homeItemAggregation.ListParentFlashCardFolder();
                if (listAllFlashCardFolders != null)
                {
                    listAllHomeItems.AddRange(listAllFlashCardFolders);
                }
                // Card folders are the last of the three folder listings; a null result adds
                // nothing.
                var listAllCardFolders = _homeItemAggregation.ListParentCardFolder();
                if (listAllCardFolders != null)
                {
                    listAllHomeItems.AddRange(listAllCardFolders);
                }
                // The fixed entries from here on are single DTOs added with Add, so each
                // contributes at most one item.
                var listHomeMemoFolder = _homeItemAggregation.MemoFolderHomeItemDTO();
                if (listHomeMemoFolder != null)
                {
                    listAllHomeItems.Add(listHomeMemoFolder);
                }
                // The unfiled entry is the same DTO that GetUnfilledCount reads its Count from.
                var listUnfilledHomeItem = _homeItemAggregation.UnfilledHomeItemDTO();
                if (listUnfilledHomeItem != null)
                {
                    listAllHomeItems.Add(listUnfilledHomeItem);
                }
                // The shared entry is added like the others; its contents are listed separately by
                // ListOfHomeItemInSharedWithMe.
                var sharedHomeItem = _homeItemAggregation.SharedHomeItemDTO();
                if (sharedHomeItem != null)
                {
                    listAllHomeItems.Add(sharedHomeItem);
                }
                // The diary root entry is the same value GetHomeItemParentFolder returns as the
                // parent of any agenda.
                var diaryHomeItem = _homeItemAggregation.RootDiaryHomeItemDTO();
                if (diaryHomeItem != null)
                {
                    listAllHomeItems.Add(diaryHomeItem);
                }
                // The reminders entry is the last fixed entry; its items come from
                // ListOfHomeItemWithReminder, not from this list.
                var reminders = _homeItemAggregation.RemindersHomeItemDTO();
                if(reminders != null)
                {
                    listAllHomeItems.Add(reminders);
                }
                // The work is synchronous; Task.FromResult only fits the async signature.
                return await Task.FromResult(listAllHomeItems.OrderByDescending(p => p.CreationDate).ToList());
            }
            catch (Exception)
            {
                // On an exception the entries gathered so far are returned unsorted, not null.
                return listAllHomeItems.ToList();
            }

        }
        /// <summary>
        /// Types without a case return an empty list. An exception, including a null homeItem,
        /// returns null, so callers can tell the two apart.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListOfHomeItemsInFolder(HomeItemDTO homeItem)
        {
            // Starts empty, so a type with a case but no content returns an empty list just like a
            // type without a case.
            var listHomeItemDtos = new List<HomeItemDTO>();
            try
            {
                // Each case calls one content method of the aggregation. The note, card, deck and
                // flashcard-folder ones are awaited; the unfiled and diary ones are synchronous.
                switch (homeItem.HomeTypeDef)
                {
                    case Attributes.HomeItemType.NoteFolder:
                        // The whole homeItem is passed, so the aggregation decides which of its
                        // fields identify the folder to read.
                        var noteFolderItemResult = await _homeItemAggregation.NoteFolderContent(homeItem);
                        // The null and Count() > 0 checks only guard AddRange, so a null result is
                        // treated the same as an empty one.
                        if (noteFolderItemResult != null && noteFolderItemResult.Count() > 0)
                        {
                            listHomeItemDtos.AddRange(noteFolderItemResult);
                        }
                        break;
                    case Attributes.HomeItemType.CardFolder:
                        // Card folder contents are read through CardFolderContent with the same
                        // null and empty guard.
                        var cardFolderItemResult = await _homeItemAggregation.CardFolderContent(homeItem);
                        if (cardFolderItemResult != null && cardFolderItemResult.Count() > 0)
                        {
                            listHomeItemDtos.AddRange(cardFolderItemResult);
                        }
                        break;
                    case Attributes.HomeItemType.FlashCardDeck:
                        // A FlashCardDeck has its own content method, separate from the flashcard
                        // folder case below.
                        var flashCardDeckItemResult = await _homeItemAggregation.FlashCardDeckContent(homeItem);
                        if (flashCardDeckItemResult != null && flashCardDeckItemResult.Count() > 0)
                        {
                            listHomeItemDtos.AddRange(flashCardDeckItemResult);
                        }
                        break;
                    case Attributes.HomeItemType.FlashCardFolder:
                        // Flashcard folder contents are listed through FlashCardFolderContent,
                        // awaited like the note and card cases.
                        var flashCardFolderItemResult = await _homeItemAggregation.FlashCardFolderContent(homeItem);
                        if (flashCardFolderItemResult != null && flashCardFolderItemResult.Count() > 0)
                        {
                            listHomeItemDtos.AddRange(flashCardFolderItemResult);
                        }
                        break;
                    case Attributes.HomeItemType.UnfiledFolder:
                        // Unfiled and diary listings do not depend on homeItem beyond its type.
                        var unfiledItemResult = _homeItemAggregation.UnfilledFolderContent();
                        if (unfiledItemResult != null && unfiledItemResult.Count() > 0)
                        {
                            listHomeItemDtos.AddRange(unfiledItemResult);
                        }
                        break;
                    case Attributes.HomeItemType.DairyRootFolder:
                        // The diary root lists agenda folders through ListAllAgendaFolders, the
                        // same call GetHomeItemParentFolder filters by AgendaId.
                        var dairyRootItemResult = _homeItemAggregation.ListAllAgendaFolders();
                        if (dairyRootItemResult != null && dairyRootItemResult.Count() > 0)
                        {
                            listHomeItemDtos.AddRange(dairyRootItemResult);
                        }
                        break;
                    case Attributes.HomeItemType.Agenda:
                        // An agenda lists its month folders; unlike the diary root, the agenda DTO
                        // is passed in so the aggregation can tell which agenda is meant.
                        var dairyMonthFolderItemResult = _homeItemAggregation.ListAllDairyMonthFolder(homeItem);
                        if (dairyMonthFolderItemResult != null && dairyMonthFolderItemResult.Count() > 0)
                        {
                            listHomeItemDtos.AddRange(dairyMonthFolderItemResult);
                        }
                        break;
                   
                }
                // Items appear in the order the aggregation returned them; no sort is applied
                // here.
                return listHomeItemDtos;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Loads one item by id and maps it to a HomeItemDTO. A missing item or an unsupported type
        /// returns null.
        /// </summary>
        public async Task<HomeItemDTO> GetHomeItemById(string id, Attributes.HomeItemType homeItemType)
        {
            // Null stays the result for any type without a case, for example UnfiledFolder,
            // SharedFolder or FlashCardDeck.
            HomeItemDTO homeItemDTO = null;
            try
            {
                // Each case resolves the service for that entity type, loads by id and maps with
                // the matching Mapper overload, so id and homeItemType must refer to the same kind
                // of item.
                switch (homeItemType)
                {
                    case Attributes.HomeItemType.Note:
                        // Services are resolved per case, so a lookup needs only the registration
                        // for its own type.
                        var noteService = _containerService.Resolve<INoteService>();
                        // The id is looked up only in the note service; a card id passed with type
                        // Note is not searched for elsewhere.
                        Note noteGetResult = await noteService.GetByIdAsync(id);
                        if (noteGetResult != null)
                        {
                            homeItemDTO = _mapperAggregation.Mapper(noteGetResult);
                        }
                        break;
                    case Attributes.HomeItemType.NotePage:
                        var notePageService = _containerService.Resolve<INotePageService>();
                        // Note pages have their own service and mapper overload, separate from
                        // notes.
                        NotePage notePageGetResult = await notePageService.GetByIdAsync(id);
                        if (notePageGetResult != null)
                        {
                            homeItemDTO = _mapperAggregation.Mapper(notePageGetResult);
                        }
                        break;
                    case Attributes.HomeItemType.Card:
                        var cardService = _containerService.Resolve<ICardService>();
                        // A missing card leaves the null default in place.
                        Card cardGetResult = await cardService.GetByIdAsync(id);
                        if (cardGetResult != null)
                        {
                            homeItemDTO = _mapperAggregation.Mapper(cardGetResult);
                        }
                        break;
                    case Attributes.HomeItemType.CardPage:
                        var cardPageService = _containerService.Resolve<ICardPageService>();
                        // Card pages are loaded and mapped the same way as note pages.
                        CardPage cardPageGetResult = await cardPageService.GetByIdAsync(id);
                        if (cardPageGetResult != null)
                        {
                            homeItemDTO = _mapperAggregation.Mapper(cardPageGetResult);
                        }
                        break;
                    case Attributes.HomeItemType.FlashCard:
                        var flashCardService = _containerService.Resolve<IFlashCardService>();
                        // Flashcards are the only item type whose DTO is enriched after mapping,
                        // by the page step that follows.
                        FlashCard flashCardGetResult = await flashCardService.GetByIdAsync(id);
                        if (flashCardGetResult != null)
                        {
                            // Mapping comes first because the page step takes the mapped DTO and
                            // returns the DTO that is finally returned.
                            homeItemDTO = _mapperAggregation.Mapper(flashCardGetResult);
                            // Flashcards also get their pages attached. The flag is false here and
                            // true when listing deleted flashcards.
                            homeItemDTO = _homeItemAggregation.AddPagesToListOfFlashCardHomeItem(homeItemDTO, false);
                        }
                        break;
                    case Attributes.HomeItemType.NoteFolder:
                        var noteFolderService = _containerService.Resolve<INoteFolderService>();
                        // Folders are loaded by id and mapped alone; their contents are not
                        // attached here.
                        NoteFolder noteFolderGetResult = await noteFolderService.GetByIdAsync(id);
                        if (noteFolderGetResult != null)
                        {
                            homeItemDTO = _mapperAggregation.Mapper(noteFolderGetResult);
                        }
                        break;
                    case Attributes.HomeItemType.CardFolder:
                        var cardFolderService = _containerService.Resolve<ICardFolderService>();
                        // Card folders follow the same load-then-map path.
                        CardFolder cardFolderGetResult = await cardFolderService.GetByIdAsync(id);
                        if (cardFolderGetResult != null)
                        {
                            homeItemDTO = _mapperAggregation.Mapper(cardFolderGetResult);
                        }
                        break;
                    case Attributes.HomeItemType.FlashCardFolder:
                        var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
                        // Flashcard folders are mapped without their flashcards;
                        // ListOfHomeItemsInFolder lists those.
                        FlashCardFolder flashCardFolderGetResult = await flashCardFolderService.GetByIdAsync(id);
                        if (flashCardFolderGetResult != null)
                        {
                            homeItemDTO = _mapperAggregation.Mapper(flashCardFolderGetResult);
                        }
                        break;
                    case Attributes.HomeItemType.MemoPage:
                        var memoPageService = _containerService.Resolve<IMemoPageService>();
                        // Memo pages are looked up individually, while the memo folder case below
                        // needs no id.
                        MemoPage memoPageGetResult = await memoPageService.GetByIdAsync(id);
                        if (memoPageGetResult != null)
                        {
                            homeItemDTO = _mapperAggregation.Mapper(memoPageGetResult);
                        }
                        break;
                    case Attributes.HomeItemType.Agenda:
                        var agendaService = _containerService.Resolve<IAgendaService>();
                        // Agendas are loaded through IAgendaService and mapped with the Agenda
                        // overload.
                        Agenda agendaGetResult = await agendaService.GetByIdAsync(id);
                        if (agendaGetResult != null)
                        {
                            homeItemDTO = _mapperAggregation.Mapper(agendaGetResult);
                        }
                        break;
                    case Attributes.HomeItemType.CalendarPage:
                        var calendarPageService = _containerService.Resolve<ICalendarPageService>();
                        // Calendar pages use ICalendarPageService, the same service the diary
                        // counts are read from.
                        CalendarPage calendarPageGetResult = await calendarPageService.GetByIdAsync(id);
                        if (calendarPageGetResult != null)
                        {
                            homeItemDTO = _mapperAggregation.Mapper(calendarPageGetResult);
                        }
                        break;
                    case Attributes.HomeItemType.MemoFolder:
                        // There is one memo folder, so the id is ignored for this type.
                        homeItemDTO = _homeItemAggregation.MemoFolderHomeItemDTO();
                        break;
                }
                // Reaching here returns either the mapped DTO or null for a missing item or an
                // unhandled type.
                return homeItemDTO;
            }
            catch (Exception)
            {
                // On an exception this returns whatever was assigned before the failure, which is
                // usually null.
                return homeItemDTO;
            }
        }
        /// <summary>
        /// Finds the parent folder of an item by loading the item, then its stored parent id. A
        /// root folder whose ParentFolderId matches nothing returns null.
        /// </summary>
        public async Task<HomeItemDTO> GetHomeItemParentFolder(HomeItemDTO item)
        {
            // Null stays the result for a missing item, a missing parent, and types without a case
            // such as NotePage or MemoPage.
            HomeItemDTO parentHomeItemDTO = null;
            try
            {
                // The item is found by HomeItemId. Its parent id field depends on the type:
                // NoteFolderId, CardFolderId or FlashCardFolderId for items, and ParentFolderId
                // for folders.
                switch (item.HomeTypeDef)
                {
                    case Attributes.HomeItemType.Note:
                        var noteService = _containerService.Resolve<INoteService>();
                        var noteFolderService = _containerService.Resolve<INoteFolderService>();
                        // The item is reloaded from storage so the parent id comes from the stored
                        // entity, not from the DTO.
                        Note noteGetResult = await noteService.GetByIdAsync(item.HomeItemId);
                        if (noteGetResult != null)
                        {
                            // The parent of a note is always a note folder, looked up in the note
                            // folder service.
                            NoteFolder homeItemParent = await noteFolderService.GetByIdAsync(noteGetResult.NoteFolderId);
                            if (homeItemParent != null)
                            {
                                parentHomeItemDTO = _mapperAggregation.Mapper(homeItemParent);
                            }
                        }
                        break;
                    case Attributes.HomeItemType.Card:
                        var cardService = _containerService.Resolve<ICardService>();
                        var cardFolderService = _containerService.Resolve<ICardFolderService>();
                        // Cards are reloaded by HomeItemId before their CardFolderId is read.
                        Card cardGetResult = await cardService.GetByIdAsync(item.HomeItemId);
                        if (cardGetResult != null)
                        {
                            // The card's CardFolderId is resolved through the card folder service;
                            // a missing folder leaves null.
                            CardFolder homeItemParent = await cardFolderService.GetByIdAsync(cardGetResult.CardFolderId);
                            if (homeItemParent != null)
                            {
                                parentHomeItemDTO = _mapperAggregation.Mapper(homeItemParent);
                            }
                        }
                        break;
                    case Attributes.HomeItemType.FlashCard:
                        var flashCardService = _containerService.Resolve<IFlashCardService>();
                        var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
                        // Flashcards follow the same two-step lookup, using FlashCardFolderId for
                        // the second step.
                        FlashCard flashCardGetResult = await flashCardService.GetByIdAsync(item.HomeItemId);
                        if (flashCardGetResult != null)
                        {
                            // The flashcard's folder is mapped with the FlashCardFolder overload
                            // when found.
                            FlashCardFolder homeItemParent = await flashCardFolderService.GetByIdAsync(flashCardGetResult.FlashCardFolderId);
                            if (homeItemParent != null)
                            {
                                parentHomeItemDTO = _mapperAggregation.Mapper(homeItemParent);
                            }
                        }
                        break;
                    case Attributes.HomeItemType.NoteFolder:
                        var noteFoldersService = _containerService.Resolve<INoteFolderService>();
                        // One service serves both lookups, since a note folder's parent is another
                        // note folder.
                        NoteFolder noteFolderGetResult = await noteFoldersService.GetByIdAsync(item.HomeItemId);
                        if (noteFolderGetResult != null)
                        {
                            // ParentFolderId is looked up like any other id. For a root folder,
                            // whatever it holds is not expected to match a folder, so null
                            // results.
                            NoteFolder homeItemParent = await noteFoldersService.GetByIdAsync(noteFolderGetResult.ParentFolderId);
                            if (homeItemParent != null)
                            {
                                parentHomeItemDTO = _mapperAggregation.Mapper(homeItemParent);
                            }
                        }
                        break;
                    case Attributes.HomeItemType.CardFolder:
                        var cardsFolderService = _containerService.Resolve<ICardFolderService>();
                        // Card folders reuse one card folder service for the folder and its
                        // parent.
                        CardFolder cardFolderGetResult = await cardsFolderService.GetByIdAsync(item.HomeItemId);
                        if (cardFolderGetResult != null)
                        {
                            // The parent card folder is mapped only when found.
                            CardFolder homeItemParent = await cardsFolderService.GetByIdAsync(cardFolderGetResult.ParentFolderId);
                            if (homeItemParent != null)
                            {
                                parentHomeItemDTO = _mapperAggregation.Mapper(homeItemParent);
                            }
                        }
                        break;
                    case Attributes.HomeItemType.FlashCardFolder:
                        var flashCardsFolderService = _containerService.Resolve<IFlashCardFolderService>();
                        // Flashcard folders are reloaded by HomeItemId to read their stored
                        // ParentFolderId.
                        FlashCardFolder flashCardFolderDTO = await flashCardsFolderService.GetByIdAsync(item.HomeItemId);
                        if (flashCardFolderDTO != null)
                        {
                            // A flashcard folder's parent is resolved in the same service and
                            // mapped when it exists.
                            FlashCardFolder homeItemParent = await flashCardsFolderService.GetByIdAsync(flashCardFolderDTO.ParentFolderId);
                            if (homeItemParent != null)
                            {
                                parentHomeItemDTO = _mapperAggregation.Mapper(homeItemParent);
                            }
                        }
                        break;
                    case Attributes.HomeItemType.Agenda:
                        // An agenda's parent is always the diary root, whatever the agenda.
                        parentHomeItemDTO = _homeItemAggregation.RootDiaryHomeItemDTO();
                        break;
                    case Attributes.HomeItemType.DairyMonthFolder:
                        // A month folder's parent is the first agenda folder with the same
                        // AgendaId; none found leaves null.
                        var dairyMonthFolder = _homeItemAggregation.ListAllAgendaFolders().Where(p => p.AgendaId == item.AgendaId).FirstOrDefault();
                        if(dairyMonthFolder != null)
                        {
                            parentHomeItemDTO = dairyMonthFolder;
                        }
                        break;
                    case Attributes.HomeItemType.CalendarPage:
                        // Calendar pages hand the whole DTO to PageParentDiaryFolder, which is
                        // awaited and decides the diary folder itself.
                        var calendarPageDairyFolder = await _homeItemAggregation.PageParentDiaryFolder(item);
                        if(calendarPageDairyFolder != null)
                        {
                            parentHomeItemDTO = calendarPageDairyFolder;
                        }
                        break;
                }
                // An item whose own lookup fails returns null, just like an item whose parent
                // lookup fails.
                return parentHomeItemDTO;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns only the items whose deletion failed, so an empty result means everything was
        /// deleted. Null input returns null and empty input returns the same empty list.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteListOfHomeItems(IEnumerable<HomeItemDTO> itemList)
        {
            try
            {
                // Collects the failures of every per-type batch. A batch whose aggregation returns
                // null or an empty list adds nothing.
                var errorList = new List<HomeItemDTO>();
                if(itemList == null)
                {
                    return itemList;
                }
                // The null check comes first, so a null input never reaches Count(), which would
                // throw on null.
                if (itemList.Count() == 0)
                {
                    return itemList;
                }
                // Perform Note item deletion
                var notesToDelete = itemList.Where(p => p.HomeTypeDef == Attributes.HomeItemType.Note);
                // Each filter is lazy and runs when Count() checks it and again when the
                // aggregation enumerates it. Batches are deleted one type at a time, awaited in
                // turn.
                if (notesToDelete != null && notesToDelete.Count() > 0)
                {
                    // Each aggregation delete method returns the items it could not delete, and
                    // only those are added to errorList.
                    var notesErroneouslyDeleted = await _homeItemAggregation.DeleteNoteHomeItem(notesToDelete);
                    if (notesErroneouslyDeleted != null && notesErroneouslyDeleted.Count() > 0)
                    {
                        errorList.AddRange(notesErroneouslyDeleted);
                    }
                }
                // Perform Card item deletion
                var cardsToDelete = itemList.Where(p => p.HomeTypeDef == Attributes.HomeItemType.Card);
                // Cards are deleted as their own batch after notes.
                if (cardsToDelete != null && cardsToDelete.Count() > 0)
                {
                    // Card failures are appended after note failures, so errorList is grouped by
                    // type in the order the batches run.
                    var cardsErroneouslyDeleted = await _homeItemAggregation.DeleteCardHomeItem(cardsToDelete);
                    if (cardsErroneouslyDeleted != null && cardsErroneouslyDeleted.Count() > 0)
                    {
                        errorList.AddRange(cardsErroneouslyDeleted);
                    }
                }
                // Perform FlashCard item deletion
                var flashCardsToDelete = itemList.Where(p => p.HomeTypeDef == Attributes.HomeItemType.FlashCard);
                if (flashCardsToDelete != null && flashCardsToDelete.Count() > 0)
                {
                    // Flashcards form the third item batch, processed before any folder batch.
                    var flashCardsErroneouslyDeleted = await _homeItemAggregation.DeleteFlashCardHomeItem(flashCardsToDelete);
                    if (flashCardsErroneouslyDeleted != null && flashCardsErroneouslyDeleted.Count() > 0)
                    {
                        errorList.AddRange(flashCardsErroneouslyDeleted);
                    }
                }
                // Perform Note Folder item deletion
                var noteFoldersToDelete = itemList.Where(p => p.HomeTypeDef == Attributes.HomeItemType.NoteFolder);
                if (noteFoldersToDelete != null && noteFoldersToDelete.Count() > 0)
                {
                    // Folder batches run only after the note, card and flashcard batches, so items
                    // are deleted before folders within one call.
                    var noteFoldersErroneouslyDeleted = await _homeItemAggregation.DeleteNoteFolderHomeItem(noteFoldersToDelete);
                    if (noteFoldersErroneouslyDeleted != null && noteFoldersErroneouslyDeleted.Count() > 0)
                    {
                        errorList.AddRange(noteFoldersErroneouslyDeleted);
                    }
                }
                // Perform Card Folder item deletion
                var cardFoldersToDelete = itemList.Where(p => p.HomeTypeDef == Attributes.HomeItemType.CardFolder);
                if (cardFoldersToDelete != null && cardFoldersToDelete.Count() > 0)
                {
                    // Card folders are deleted through DeleteCardFolderHomeItem, with failures
                    // appended after note folder failures.
                    var cardFoldersErroneouslyDeleted = await _homeItemAggregation.DeleteCardFolderHomeItem(cardFoldersToDelete);
                    if (cardFoldersErroneouslyDeleted != null && cardFoldersErroneouslyDeleted.Count() > 0)
                    {
                        errorList.AddRange(cardFoldersErroneouslyDeleted);
                    }
                }
                // Perform FlashCard Folder item deletion
                var flashCardFoldersToDelete = itemList.Where(p => p.HomeTypeDef == Attributes.HomeItemType.FlashCardFolder);
                if (flashCardFoldersToDelete != null && flashCardFoldersToDelete.Count() > 0)
                {
                    // Flashcard folders are the last folder batch before memos.
                    var flashCardFoldersErroneouslyDeleted = await _homeItemAggregation.DeleteFlashCardFolderHomeItem(flashCardFoldersToDelete);
                    if (flashCardFoldersErroneouslyDeleted != null && flashCardFoldersErroneouslyDeleted.Count() > 0)
                    {
                        errorList.AddRange(flashCardFoldersErroneouslyDeleted);
                    }
                }
                // Perform Memo item deletion
                var memoToDelete = itemList.Where(p => p.HomeTypeDef == Attributes.HomeItemType.MemoPage);
                if (memoToDelete != null && memoToDelete.Count() > 0)
                {
                    // Memo pages are the final batch handled here.
                    var memoErroneouslyDeleted = await _homeItemAggregation.DeleteMemoHomeItem(memoToDelete);
                    if (memoErroneouslyDeleted != null && memoErroneouslyDeleted.Count() > 0)
                    {
                        errorList.AddRange(memoErroneouslyDeleted);
                    }
                }
                // Items of other types, such as CalendarPage or Agenda, match none of the seven
                // filters, so they are neither deleted nor added to errorList.
                return errorList;
            }
            catch (Exception)
            {
                // On an exception the whole input is returned as failed, even if some batches were
                // already deleted.
                return itemList;
            }

        }
        /// <summary>
        /// Sums the deleted items of five categories. The true argument makes AllCount count
        /// deleted items. For example, 2 notes, 1 card, 0 flashcards, 3 calendar pages and 1 memo
        /// give 7. Folders are not counted.
        /// </summary>
        public async Task<int> GetHomeItemCountForDeleted()
        {
            try
            {
                // All five services are resolved before any counting, so a missing registration
                // for any of them gives 0 even when the others are present.
                var noteService = _containerService.Resolve<INoteService>();
                var cardService = _containerService.Resolve<ICardService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var calendarPageService = _containerService.Resolve<ICalendarPageService>();
                var memoPageService = _containerService.Resolve<IMemoPageService>();
                // Each AllCount(true) returns an int that is summed below; the calls run one after
                // another with nothing awaited.
                var notesCount = noteService.AllCount(true);
                var cardsCount = cardService.AllCount(true);
                var flashCardsCount = flashCardService.AllCount(true);
                var calendarPagesCount = calendarPageService.AllCount(true);
                var memoPagesCount = memoPageService.AllCount(true);
                HomeItemCountDTO homeItemCountDTO = new HomeItemCountDTO
                {
                    Deleted = true,
                    Recent = false
                };
                // The five counts are added in the same order they were read; the order does not
                // change the sum.
                int itemCount = 0;
                itemCount += notesCount;
                itemCount += cardsCount;
                itemCount += flashCardsCount;
                itemCount += calendarPagesCount;
                itemCount += memoPagesCount;
                homeItemCountDTO.Count = itemCount;
                // Task.FromResult only fits the async signature; every count above is synchronous.
                return await Task.FromResult(itemCount);
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Builds the deleted-items list per category, appended in order: notes, cards, flashcards,
        /// memos, calendar pages. There is no overall re-sort, so the order is by category first.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListOfDeletedHomeItems()
        {
            // Declared before the try, but the catch returns null rather than this partial list,
            // unlike ListOfAllHomeItems.
            var listHomeItemDT0 = new List<HomeItemDTO>();
            try
            {
                // All five services are resolved up front, so a missing registration fails the
                // whole list and returns null.
                var noteService = _containerService.Resolve<INoteService>();
                var cardService = _containerService.Resolve<ICardService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var memoPageService = _containerService.Resolve<IMemoPageService>();
                var calendarPageservice = _containerService.Resolve<ICalendarPageService>();
                // The true argument selects deleted entities, as with AllCount(true) in
                // GetHomeItemCountForDeleted.
                var listNote = noteService.ListOrderedByCreationDateDesc(true);
                if (listNote != null && listNote.Count() > 0)
                {
                    // MapperList converts the whole entity list in one call; the overload is
                    // chosen by the entity type.
                    listHomeItemDT0.AddRange(_mapperAggregation.MapperList(listNote));
                }
                // Deleted cards are appended right after deleted notes.
                var listCard = cardService.ListOrderedByCreationDateDesc(true);
                if (listCard != null && listCard.Count() > 0)
                {
                    listHomeItemDT0.AddRange(_mapperAggregation.MapperList(listCard));
                }
                var listFlashCard = flashCardService.ListOrderedByCreationDateDesc(true);
                if (listFlashCard != null && listFlashCard.Count() > 0)
                {
                    // Deleted flashcards get their pages with the flag set to true.
                    listHomeItemDT0.AddRange(_homeItemAggregation.AddPagesToListOfFlashCardHomeItem(_mapperAggregation.MapperList(listFlashCard), true));
                }
                // Deleted memo pages are read with the same Desc listing as notes and cards.
                var listMemoPage = memoPageService.ListOrderedByCreationDateDesc(true);
                if (listMemoPage != null && listMemoPage.Count() > 0)
                {
                    listHomeItemDT0.AddRange(_mapperAggregation.MapperList(listMemoPage));

                }
                // Calendar pages are read with ListOrderedByCreationDate, not the Desc variant
                // used for the other four categories.
                var listCalendarPage = calendarPageservice.ListOrderedByCreationDate(true);
                if (listCalendarPage != null && listCalendarPage.Count() > 0)
                {
                    // Calendar pages are the last category appended.
                    listHomeItemDT0.AddRange(_mapperAggregation.MapperList(listCalendarPage));
                }
                // Task.FromResult only fits the async signature; all listing calls above are
                // synchronous.
                return await Task.FromResult(listHomeItemDT0);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Not async: the aggregation's task is returned as-is, so a failure inside that task
        /// reaches the caller rather than this catch. Only a synchronous throw gives null.
        /// </summary>
        public Task<IEnumerable<SharedItemDTO>> DeleteListOfSharedItems(IEnumerable<SharedItemDTO> itemList)
        {
            try
            {
                // The task is created here and handed back unawaited; the caller's await is where
                // its result or fault is observed.
                var sharedItemDTOList = _homeItemAggregation.DeleteSharingDocumentHomeItem(itemList);
                return sharedItemDTOList;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Lists documents other users shared with this user. Zip shares may trigger a download
        /// from Azure blob storage while listing.
        /// </summary>
        public async Task<IEnumerable<SharedItemDTO>> ListOfHomeItemInSharedWithMe()
        {
            try
            {
                // Holds the expanded entries of every group before the final sort.
                var listSharedDocumentsHomeItems = new List<SharedItemDTO>();
                // The same sharing document service is passed to ListSharedItemDtos, which reads
                // child documents such as images, pages and flashcards through it.
                var sharedDocumentService = _containerService.Resolve<ISharingDocumentService>();
                // Documents are split by TableType into fixed groups. Each non-empty group is
                // expanded in turn, and the combined result is sorted by CreationDate at the end.
                // A TableType outside these groups is never returned.
                IEnumerable<SharingDocument> listSharedDocuments = sharedDocumentService.ListParentOrderedByCreationDateDesc(false);
                var listSharedDocumentsNoteZip = listSharedDocuments.Where(p => p.TableType == TableTypeDef.NoteZip);
                var listSharedDocumentsCardZip = listSharedDocuments.Where(p => p.TableType == TableTypeDef.CardZip);
                var listSharedDocumentsFlashCardZip = listSharedDocuments.Where(p => p.TableType == TableTypeDef.FlashCardZip);
                var listSharedDocumentsFlashCardFolderZip = listSharedDocuments.Where(p => p.TableType == TableTypeDef.FlashCardFolderZip);
                var listSharedDocumentsFlashCardFolder = listSharedDocuments.Where(p => p.TableType == TableTypeDef.FlashCardFolder);
                var listSharedDocumentsNote = listSharedDocuments.Where(p => p.TableType == TableTypeDef.Note);
                var listSharedDocumentsCard = listSharedDocuments.Where(p => p.TableType == TableTypeDef.Card);
                // Only top-level flashcard documents are listed here. Flashcards with a ParentId
                // belong to a shared flashcard folder and show up inside that folder's entry.
                var listSharedDocumentsFlashCard = listSharedDocuments.Where(p => p.TableType == TableTypeDef.FlashCard && p.ParentId == null);
                // Zip groups are expanded first, then the plain groups. Zip expansion may download
                // files, so a large zip group delays the plain groups that follow it.
                if (listSharedDocumentsNoteZip != null && listSharedDocumentsNoteZip.Count() > 0)
                {
                    // The explicit TableTypeDef tells ListSharedItemDtos which branch to use for
                    // the whole group.
                    listSharedDocumentsHomeItems.AddRange(await ListSharedItemDtos(listSharedDocumentsNoteZip, TableTypeDef.NoteZip, sharedDocumentService));
                }
                if (listSharedDocumentsCardZip != null && listSharedDocumentsCardZip.Count() > 0)
                {
                    listSharedDocumentsHomeItems.AddRange(await ListSharedItemDtos(listSharedDocumentsCardZip, TableTypeDef.CardZip, sharedDocumentService));
                }
                if (listSharedDocumentsFlashCardZip != null && listSharedDocumentsFlashCardZip.Count() > 0)
                {
                    listSharedDocumentsHomeItems.AddRange(await ListSharedItemDtos(listSharedDocumentsFlashCardZip, TableTypeDef.FlashCardZip, sharedDocumentService));
                }
                if (listSharedDocumentsFlashCardFolderZip != null && listSharedDocumentsFlashCardFolderZip.Count() > 0)
                {
                    // Flashcard folder zips take the MapperDeck path in ListSharedItemDtos, like
                    // unzipped flashcard folders.
                    listSharedDocumentsHomeItems.AddRange(await ListSharedItemDtos(listSharedDocumentsFlashCardFolderZip, TableTypeDef.FlashCardFolderZip, sharedDocumentService));
                }
                if (listSharedDocumentsFlashCardFolder != null && listSharedDocumentsFlashCardFolder.Count() > 0)
                {
                    // Unzipped flashcard folders collect their flashcards as child entries, which
                    // is why flashcards with a ParentId are filtered out below.
                    listSharedDocumentsHomeItems.AddRange(await ListSharedItemDtos(listSharedDocumentsFlashCardFolder, TableTypeDef.FlashCardFolder, sharedDocumentService));
                }
                if (listSharedDocumentsNote != null && listSharedDocumentsNote.Count() > 0)
                {
                    // Plain note shares gather image ids from their NoteImage children rather than
                    // from a zip.
                    listSharedDocumentsHomeItems.AddRange(await ListSharedItemDtos(listSharedDocumentsNote, TableTypeDef.Note, sharedDocumentService));
                }
                if (listSharedDocumentsCard != null && listSharedDocumentsCard.Count() > 0)
                {
                    listSharedDocumentsHomeItems.AddRange(await ListSharedItemDtos(listSharedDocumentsCard, TableTypeDef.Card, sharedDocumentService));
                }
                if (listSharedDocumentsFlashCard != null && listSharedDocumentsFlashCard.Count() > 0)
                {
                    // Only flashcards with a null ParentId reach this group.
                    listSharedDocumentsHomeItems.AddRange(await ListSharedItemDtos(listSharedDocumentsFlashCard, TableTypeDef.FlashCard, sharedDocumentService));
                }
                // The first Count() on each filtered group re-runs the filter over
                // listSharedDocuments; the final order comes only from this sort.
                return listSharedDocumentsHomeItems.OrderByDescending(p => p.CreationDate);
            }
            catch (Exception)
            {
                // A failure in any group, including a zip token or download step, discards every
                // group and returns null.
                return null;
            }
        }

        /// <summary>
        /// Builds display entries for one group of shared documents. The tableTypeDef chosen by the
        /// caller decides how images and children are gathered. A type with no case yields an empty
        /// list.
        /// </summary>
        private async Task<IEnumerable<SharedItemDTO>> ListSharedItemDtos(IEnumerable<SharingDocument> sharingDocuments, TableTypeDef tableTypeDef, ISharingDocumentService sharingDocumentService)
        {
            // Entries are added in the order of sharingDocuments; sorting is left to the caller.
            var sharedItemDTOs = new List<SharedItemDTO>();
            var httpAccountService = _containerService.Resolve<IHttpClientAccount>();
            // The user id is used for the logged-in contact lookup in the zip cases.
            var userId = httpAccountService.UserID;
            // tableTypeDef comes from the caller, not from each document, so every document passed
            // in is handled as that one type.
            switch (tableTypeDef)
            {
                case TableTypeDef.Note:
                    // Each note share becomes one entry carrying its own image ids and the
                    // sharer's pseudo name.
                    foreach (var item in sharingDocuments)
                    {
                        // Image ids come from child sharing documents of type NoteImage under this
                        // note. Cards use CardImage and flashcards use FlashCardPage.
                        IEnumerable<string> listBlobImage = sharingDocumentService.ListOrderedByParentId(item.Id, TableTypeDef.NoteImage).Select(p => p.BlobImageId);
                        // Mapper(SharingDocument) builds the base DTO; image ids and the sharer's
                        // name are set on it afterwards.
                        var sharedItemDTO = _mapperAggregation.Mapper(item);
                        // ToList materialises the lazy Select, so the child-document query runs
                        // here, once per note.
                        sharedItemDTO.ListBlobImageId = listBlobImage.ToList();
                        // IContactService is resolved inside the loop, once per document.
                        var contactService = _containerService.Resolve<IContactService>();
                        // ContactId on the sharing document identifies the sharer whose pseudo
                        // name is shown.
                        Contact contact = await contactService.GetByIdAsync(item.ContactId);
                        // A sharer who is not in the contacts gets an empty pseudo name, never
                        // null, so the UI can show it directly.
                        if(contact != null)
                        {
                            sharedItemDTO.ContactPseudoName = contact.PseudoName;
                        } else
                        {
                            sharedItemDTO.ContactPseudoName = string.Empty;
                        }
                        sharedItemDTOs.Add(sharedItemDTO);
                    }
                    break;
                case TableTypeDef.Card:
                    foreach (var item in sharingDocuments)
                    {
                        // Card images are child documents of type CardImage under each shared
                        // card.
                        IEnumerable<string> listBlobImage = sharingDocumentService.ListOrderedByParentId(item.Id, TableTypeDef.CardImage).Select(p => p.BlobImageId);
                        // The card entry is mapped the same way as a note entry before images and
                        // name are set.
                        var sharedItemDTO = _mapperAggregation.Mapper(item);
                        sharedItemDTO.ListBlobImageId = listBlobImage.ToList();
                        var contactService = _containerService.Resolve<IContactService>();
                        // A missing contact falls back to an empty pseudo name, as in the note
                        // case.
                        Contact contact = await contactService.GetByIdAsync(item.ContactId);
                        if (contact != null)
                        {
                            sharedItemDTO.ContactPseudoName = contact.PseudoName;
                        }
                        else
                        {
                            sharedItemDTO.ContactPseudoName = string.Empty;
                        }
                        sharedItemDTOs.Add(sharedItemDTO);
                    }
                    break;
                case TableTypeDef.FlashCard:
                    foreach (var item in sharingDocuments)
                    {
                        // For a top-level flashcard every FlashCardPage child supplies an image id
                        // in list order, with no front or back selection, unlike the folder case
                        // below.
                        IEnumerable<string> listBlobImage = sharingDocumentService.ListOrderedByParentId(item.Id, TableTypeDef.FlashCardPage).Select(p => p.BlobImageId);
                        var sharedItemDTO = _mapperAggregation.Mapper(item);
                        sharedItemDTO.ListBlobImageId = listBlobImage.ToList();
                        var contactService = _containerService.Resolve<IContactService>();
                        // The sharer's contact is looked up per flashcard.
                        Contact contact = await contactService.GetByIdAsync(item.ContactId);
                        if (contact != null)
                        {
                            sharedItemDTO.ContactPseudoName = contact.PseudoName;
                        }
                        else
                        {
                            sharedItemDTO.ContactPseudoName = string.Empty;
                        }
                        sharedItemDTOs.Add(sharedItemDTO);
                    }
                    break;
                case TableTypeDef.FlashCardFolder:
                    foreach (var item in sharingDocuments)
                    {
                        // Collects one child entry per flashcard document under this folder.
                        var listFlashCardPages = new List<SharedItemDTO>();
                        // Flashcards of the folder are child documents of type FlashCard whose
                        // parent is the folder document.
                        var flashCardDocuments = sharingDocumentService.ListOrderedByParentId(item.Id, TableTypeDef.FlashCard);
                        foreach (var subSharingDocument in flashCardDocuments)
                        {
                            var listBlobImage = new List<string>();
                            // Pages are fetched per flashcard, so a folder with n flashcards makes
                            // n page queries.
                            var flashCardPages = sharingDocumentService.ListOrderedByParentId(subSharingDocument.Id, TableTypeDef.FlashCardPage);
                            // Each flashcard is mapped as its own SharedItemDTO before its image
                            // ids are chosen.
                            var sharedItemDTO = _mapperAggregation.Mapper(subSharingDocument);
                            // With more than one page, only the first front page and the first
                            // back page supply images. For example, pages (front, back, back) give
                            // two image ids. With zero or one page, the pages' ids are used as
                            // they are.
                            if (flashCardPages.Count() > 1)
                            {
                                // JSON pages are built only when there are two or more pages,
                                // since IsBack is read from them.
                                var listFlashCardPagesJson = new List<JsonSharingFlashCardPage>();
                                foreach (var sharingPage in flashCardPages)
                                {
                                    // BlobImageId is copied from the sharing document onto the
                                    // JSON page, so the front/back choice below can read it.
                                    var sharingPageJson = _moveSharedItemAggregation.JsonFlashCardPageFromSharingFlashCardPageDocument(sharingPage);
                                    sharingPageJson.BlobImageId = sharingPage.BlobImageId;
                                    listFlashCardPagesJson.Add(sharingPageJson);
                                }
                                // The first page with IsBack false supplies the front image, which
                                // is added before the back image. For pages (back, front, front)
                                // the list is [second page's id, first page's id].
                                var frontFlashCard = listFlashCardPagesJson.Where(p => p.IsBack == false).FirstOrDefault();
                                if (frontFlashCard != null)
                                {
                                    listBlobImage.Add(frontFlashCard.BlobImageId);
                                }
                                // The first page with IsBack true supplies the back image. If
                                // every page is a front, the list holds a single id.
                                var backFlashCard = listFlashCardPagesJson.Where(p => p.IsBack == true).FirstOrDefault();
                                if (backFlashCard != null)
                                {
                                    listBlobImage.Add(backFlashCard.BlobImageId);
                                }
                                // The chosen list holds at most two ids, whatever the page count.
                                sharedItemDTO.ListBlobImageId = listBlobImage;
                            }
                            else
                            {
                                // With one page its single id is used whatever its side. With no
                                // pages the list is empty.
                                sharedItemDTO.ListBlobImageId = flashCardPages.Select(p => p.BlobImageId).ToList();
                            }
                            // Each mapped flashcard is collected for the deck entry built after
                            // the loop.
                            listFlashCardPages.Add(sharedItemDTO);
                        }
                        // The default deck text is passed to MapperDeck together with the folder
                        // document when the deck entry is built.
                        var defaultSubHomeItemText = _containerService.Resolve<ISharedTranslationService>().DefaultFlashcardDeckText;
                        // MapperDeck builds the folder entry, not Mapper, so the deck gets the
                        // default deck text along with the folder document.
                        SharedItemDTO sharedDocumentHomeItemDTO = _mapperAggregation.MapperDeck(item, defaultSubHomeItemText);
                        // Each flashcard in the folder becomes a child entry of the deck, not a
                        // separate top-level shared item.
                        sharedDocumentHomeItemDTO.ListSharedItems = listFlashCardPages;
                        var contactService = _containerService.Resolve<IContactService>();
                        // The folder's sharer is looked up after the child flashcards are built.
                        Contact contact = await contactService.GetByIdAsync(item.ContactId);
                        if (contact != null)
                        {
                            sharedDocumentHomeItemDTO.ContactPseudoName = contact.PseudoName;
                        }
                        else
                        {
                            sharedDocumentHomeItemDTO.ContactPseudoName = string.Empty;
                        }
                        // Only the deck entry is added to the result.
                        sharedItemDTOs.Add(sharedDocumentHomeItemDTO);
                    }
                    break;
                case TableTypeDef.NoteZip:
                    foreach (var item in sharingDocuments)
                    {
                        // The zip branch below reads ZipId, FromContactId and TableType from
                        // SharingItemZipDTO, so the mapper must fill it for zip documents.
                        var sharedItemDTO = _mapperAggregation.Mapper(item);
                        var contactService = _containerService.Resolve<IContactService>();
                        Contact contact = await contactService.GetByIdAsync(item.ContactId);
                        var loggedContact = await contactService.GetByIdAsync(userId, true);
                        if (contact != null)
                        {
                            sharedItemDTO.ContactPseudoName = contact.PseudoName;
                        }
                        else
                        {
                            sharedItemDTO.ContactPseudoName = string.Empty;
                        }
                        // Check if zip is in export folder or if we can dwwnload it from azure
                        var fileAggregation = new FileAggregation();
                        // Zip-based shares are read from the local import folder when the zip is
                        // already there. Otherwise a read token is requested and the zip is
                        // downloaded first. If the token or download fails, the item is still
                        // added, with only what the mapper set.
                        if (fileAggregation.IsJsonZipExistsInImportFolder(sharedItemDTO.SharingItemZipDTO.ZipId))
                        {
                            // Get blob id list here
                            var blobIdList = await fileAggregation.GetBlobImageIdListFromJsonZipFileInDocument(
                                        sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.TableType);
                            // An empty or missing blob list leaves ItemsCount and ListBlobImageId
                            // as the mapper set them.
                            if (blobIdList != null && blobIdList.Count() > 0)
                            {
                                // ItemsCount here is the number of blob image ids found in the
                                // zip. For example, four image ids give ItemsCount 4.
                                sharedItemDTO.ItemsCount = blobIdList.Count();
                                sharedItemDTO.ListBlobImageId = blobIdList;
                            }
                        }
                        else
                        {
                            // Check if Json zip document is synchronized
                            var blobZipSharedtokenService = _containerService.Resolve<IBlobSharingZipTokenService>();
                            // The token request needs the zip id, the sharer's contact id and the
                            // table type from SharingItemZipDTO.
                            var contactZipToken = await blobZipSharedtokenService.GetBlobSharingZipReadContainerTokenAsync(
                                sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.FromContactId, sharedItemDTO.SharingItemZipDTO.TableType);
                            // Only a successful token leads to a download. A failed token request
                            // skips the download without an error.
                            if (contactZipToken.Success)
                            {
                                // Download Json zip file to export folder
                                var resultDownloadToken = await fileAggregation.DownloadJsonZipFileToDocument(sharedItemDTO.SharingItemZipDTO, contactZipToken.Item.UrlToken);
                                // Blob ids are read only after a download that reports
                                // NoCloudError; any other CloudErrorType leaves the item without
                                // blob data.
                                if (resultDownloadToken == sync_shared.Domain.Models.Attributes.CloudErrorType.NoCloudError)
                                {
                                    // The blob list is read from the just-downloaded file by the
                                    // same ZipId, so this step relies on the download having
                                    // written it.
                                    var blobIdList = await fileAggregation.GetBlobImageIdListFromJsonZipFileInDocument(
                                        sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.TableType);
                                    if (blobIdList != null && blobIdList.Count() > 0)
                                    {
                                        sharedItemDTO.ItemsCount = blobIdList.Count();
                                        sharedItemDTO.ListBlobImageId = blobIdList;
                                    }
                                }
                            }
                        }
                        // Exceptions from the file or token calls are not caught in this method;
                        // they end the whole group and reach the catch in
                        // ListOfHomeItemInSharedWithMe.
                        sharedItemDTOs.Add(sharedItemDTO);
                    }
                    break;
                case TableTypeDef.CardZip:
                    foreach (var item in sharingDocuments)
                    {
                        // Card zips follow the note zip flow step for step; only the TableType
                        // carried in SharingItemZipDTO differs.
                        var sharedItemDTO = _mapperAggregation.Mapper(item);
                        var contactService = _containerService.Resolve<IContactService>();
                        Contact contact = await contactService.GetByIdAsync(item.ContactId);
                        var loggedContact = await contactService.GetByIdAsync(userId, true);
                        if (contact != null)
                        {
                            sharedItemDTO.ContactPseudoName = contact.PseudoName;
                        }
                        else
                        {
                            sharedItemDTO.ContactPseudoName = string.Empty;
                        }
                        // Check if zip is in export folder or if we can dwwnload it from azure
                        var fileAggregation = new FileAggregation();
                        // The local check comes first, so a zip already in the import folder needs
                        // no token or download.
                        if (fileAggregation.IsJsonZipExistsInImportFolder(sharedItemDTO.SharingItemZipDTO.ZipId))
                        {
                            // Get blob id list here
                            var blobIdList = await fileAggregation.GetBlobImageIdListFromJsonZipFileInDocument(
                                        sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.TableType);
                            if (blobIdList != null && blobIdList.Count() > 0)
                            {
                                // A card zip's ItemsCount is its number of image ids, as in the
                                // note zip case.
                                sharedItemDTO.ItemsCount = blobIdList.Count();
                                sharedItemDTO.ListBlobImageId = blobIdList;
                            }
                        }
                        else
                        {
                            // Check if Json zip document is synchronized
                            var blobZipSharedtokenService = _containerService.Resolve<IBlobSharingZipTokenService>();
                            // Without a local file a read token is requested from the blob token
                            // service.
                            var contactZipToken = await blobZipSharedtokenService.GetBlobSharingZipReadContainerTokenAsync(
                                sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.FromContactId, sharedItemDTO.SharingItemZipDTO.TableType);
                            // A failed token leaves the entry as the mapper built it.
                            if (contactZipToken.Success)
                            {
                                // Download Json zip file to export folder
                                var resultDownloadToken = await fileAggregation.DownloadJsonZipFileToDocument(sharedItemDTO.SharingItemZipDTO, contactZipToken.Item.UrlToken);
                                // Only NoCloudError leads to reading the blob ids.
                                if (resultDownloadToken == sync_shared.Domain.Models.Attributes.CloudErrorType.NoCloudError)
                                {
                                    var blobIdList = await fileAggregation.GetBlobImageIdListFromJsonZipFileInDocument(
                                        sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.TableType);
                                    if (blobIdList != null && blobIdList.Count() > 0)
                                    {
                                        sharedItemDTO.ItemsCount = blobIdList.Count();
                                        sharedItemDTO.ListBlobImageId = blobIdList;
                                    }
                                }
                            }
                        }
                        // The entry is added whether or not blob data was found.
                        sharedItemDTOs.Add(sharedItemDTO);
                    }
                    break;
                case TableTypeDef.FlashCardZip:
                    foreach (var item in sharingDocuments)
                    {
                        // Flashcard zips are handled exactly like note and card zips.
                        var sharedItemDTO = _mapperAggregation.Mapper(item);
                        var contactService = _containerService.Resolve<IContactService>();
                        Contact contact = await contactService.GetByIdAsync(item.ContactId);
                        var loggedContact = await contactService.GetByIdAsync(userId, true);
                        if (contact != null)
                        {
                            sharedItemDTO.ContactPseudoName = contact.PseudoName;
                        }
                        else
                        {
                            sharedItemDTO.ContactPseudoName = string.Empty;
                        }
                        // Check if zip is in export folder or if we can dwwnload it from azure
                        var fileAggregation = new FileAggregation();
                        // The import-folder check is made per document.
                        if (fileAggregation.IsJsonZipExistsInImportFolder(sharedItemDTO.SharingItemZipDTO.ZipId))
                        {
                            // Get blob id list here
                            var blobIdList = await fileAggregation.GetBlobImageIdListFromJsonZipFileInDocument(
                                        sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.TableType);
                            if (blobIdList != null && blobIdList.Count() > 0)
                            {
                                // ItemsCount counts image ids, not flashcards, for single
                                // flashcard zips.
                                sharedItemDTO.ItemsCount = blobIdList.Count();
                                sharedItemDTO.ListBlobImageId = blobIdList;
                            }
                        }
                        else
                        {
                            // Check if Json zip document is synchronized
                            var blobZipSharedtokenService = _containerService.Resolve<IBlobSharingZipTokenService>();
                            // The token call carries the flashcard zip's TableType.
                            var contactZipToken = await blobZipSharedtokenService.GetBlobSharingZipReadContainerTokenAsync(
                                sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.FromContactId, sharedItemDTO.SharingItemZipDTO.TableType);
                            if (contactZipToken.Success)
                            {
                                // Download Json zip file to export folder
                                var resultDownloadToken = await fileAggregation.DownloadJsonZipFileToDocument(sharedItemDTO.SharingItemZipDTO, contactZipToken.Item.UrlToken);
                                // A download error other than NoCloudError leaves the entry
                                // without blob ids.
                                if (resultDownloadToken == sync_shared.Domain.Models.Attributes.CloudErrorType.NoCloudError)
                                {
                                    var blobIdList = await fileAggregation.GetBlobImageIdListFromJsonZipFileInDocument(
                                        sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.TableType);
                                    if (blobIdList != null && blobIdList.Count() > 0)
                                    {
                                        sharedItemDTO.ItemsCount = blobIdList.Count();
                                        sharedItemDTO.ListBlobImageId = blobIdList;
                                    }
                                }
                            }
                        }
                        // Each flashcard zip produces exactly one entry.
                        sharedItemDTOs.Add(sharedItemDTO);

                    }
                    break;
                case TableTypeDef.FlashCardFolderZip:
                    foreach (var item in sharingDocuments)
                    {
                        // The deck label is resolved once per document, and MapperDeck builds the
                        // entry, as in the unzipped folder case.
                        var defaultSubHomeItemText = _containerService.Resolve<ISharedTranslationService>().DefaultFlashcardDeckText;
                        var sharedItemDTO = _mapperAggregation.MapperDeck(item, defaultSubHomeItemText);
                        var contactService = _containerService.Resolve<IContactService>();
                        Contact contact = await contactService.GetByIdAsync(item.ContactId);
                        // The deck's sharer name is resolved the same way as for the other zip
                        // types.
                        var loggedContact = await contactService.GetByIdAsync(userId, true);
                        if (contact != null)
                        {
                            sharedItemDTO.ContactPseudoName = contact.PseudoName;
                        }
                        else
                        {
                            sharedItemDTO.ContactPseudoName = string.Empty;
                        }
                        // Check if zip is in export folder or if we can dwwnload it from azure
                        var fileAggregation = new FileAggregation();
                        // A folder zip already in the import folder is read locally for both its
                        // image ids and its flashcard JSON.
                        if (fileAggregation.IsJsonZipExistsInImportFolder(sharedItemDTO.SharingItemZipDTO.ZipId))
                        {
                            // Get blob id list here
                            var blobIdList = await fileAggregation.GetBlobImageIdListFromJsonZipFileInDocument(
                                        sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.TableType);
                            // In this local branch the blob list is assigned even when null or
                            // empty, unlike the other zip cases.
                            sharedItemDTO.ListBlobImageId = blobIdList;
                            // For a flashcard folder zip, ItemsCount is the number of flashcards
                            // in the zip's JSON, not the number of blob images.
                            var fcFolderJson = fileAggregation.GetFlashCardZipJsonSharingZipFlashCardFolder(sharedItemDTO.SharingItemZipDTO.ZipId);
                            // listFlashCard from the folder JSON is mapped to child entries. For
                            // example, a zip whose JSON holds 12 flashcards gives ItemsCount 12,
                            // however many images it contains.
                            var listSharedHomeItemDTO = _mapperAggregation.MapperList(fcFolderJson.listFlashCard);
                            sharedItemDTO.ListSharedItems = listSharedHomeItemDTO;
                            // ItemsCount matches the number of child entries just assigned.
                            sharedItemDTO.ItemsCount = listSharedHomeItemDTO.Count();
                        }
                        else
                        {
                            // Check if Json zip document is synchronized
                            var blobZipSharedtokenService = _containerService.Resolve<IBlobSharingZipTokenService>();
                            // Without a local file, the folder zip is fetched with a read token
                            // like the other zip types.
                            var contactZipToken = await blobZipSharedtokenService.GetBlobSharingZipReadContainerTokenAsync(
                                sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.FromContactId, sharedItemDTO.SharingItemZipDTO.TableType);
                            if (contactZipToken.Success)
                            {
                                // Download Json zip file to export folder
                                var resultDownloadToken = await fileAggregation.DownloadJsonZipFileToDocument(sharedItemDTO.SharingItemZipDTO, contactZipToken.Item.UrlToken);
                                // Only a NoCloudError download lets the folder JSON and image ids
                                // be read.
                                if (resultDownloadToken == sync_shared.Domain.Models.Attributes.CloudErrorType.NoCloudError)
                                {
                                    // The folder JSON is read before the blob list, and both come
                                    // from the zip that has just been downloaded.
                                    var fcFolderJson = fileAggregation.GetFlashCardZipJsonSharingZipFlashCardFolder(sharedItemDTO.SharingItemZipDTO.ZipId);
                                    var blobIdList = await fileAggregation.GetBlobImageIdListFromJsonZipFileInDocument(
                                        sharedItemDTO.SharingItemZipDTO.ZipId, sharedItemDTO.SharingItemZipDTO.TableType);
                                    // Blob ids are applied only when some were found, but the
                                    // flashcard list and count below are set either way.
                                    if (blobIdList != null && blobIdList.Count() > 0)
                                    {
                                        // Image ids replace the mapper's list only when at least
                                        // one was found.
                                        sharedItemDTO.ListBlobImageId = blobIdList;
                                    }
                                    // The flashcards are mapped into child entries the same way as
                                    // in the local branch.
                                    var listSharedHomeItemDTO = _mapperAggregation.MapperList(fcFolderJson.listFlashCard);
                                    sharedItemDTO.ListSharedItems = listSharedHomeItemDTO;
                                    // The count is the number of mapped flashcards, for example 0
                                    // when listFlashCard is empty.
                                    sharedItemDTO.ItemsCount = listSharedHomeItemDTO.Count();
                                }
                            }
                        }
                        // A failed token or download still adds the deck entry, without children
                        // or a count.
                        sharedItemDTOs.Add(sharedItemDTO);

                    }                    
                    break;
            }
            // Types without a case, such as NoteImage, fall through the switch and leave this list
            // empty.
            return sharedItemDTOs;
        }

        /// <summary>
        /// Merges reminder items from notes, cards, flashcard folders, memos and calendar pages. A
        /// null from one source is skipped; an exception returns null.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListOfHomeItemWithReminder()
        {
            try
            {
                // Sources are awaited one after another and appended in order: notes, cards,
                // flashcard folders, memos, calendar pages.
                var remindersHomeItemDTO = new List<HomeItemDTO>();
                // Note reminders come from note pages, not from notes themselves.
                var listNotePage = await _homeItemAggregation.ListNotePagesWithRemindersHomeItems();
                if (listNotePage != null)
                {
                    remindersHomeItemDTO.AddRange(listNotePage);
                }
                // Card reminders likewise come from card pages.
                var listCardPage = await _homeItemAggregation.ListCardPagesWithRemindersHomeItems();
                if (listCardPage != null)
                {
                    remindersHomeItemDTO.AddRange(listCardPage);
                }
                // Flashcard reminders come from folders, not from individual flashcards or pages.
                var listFlashCard = await _homeItemAggregation.ListFlashCardFoldersWithRemindersHomeItems();
                if (listFlashCard != null)
                {
                    remindersHomeItemDTO.AddRange(listFlashCard);
                }
                // Memo reminders come from memo pages.
                var listMemoPage = await _homeItemAggregation.ListMemoPagesWithRemindersHomeItems();
                if (listMemoPage != null)
                {
                    remindersHomeItemDTO.AddRange(listMemoPage);
                }
                // Calendar page reminders are the last source merged.
                var listCalendarPage = await _homeItemAggregation.ListCalendarPageWithRemindersHomeItems();
                if (listCalendarPage != null)
                {
                    remindersHomeItemDTO.AddRange(listCalendarPage);
                }
                // No sort is applied across sources, so the result is grouped by source.
                return remindersHomeItemDTO;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Counts non-deleted items for one category. Types without a case, or an exception, give
        /// 0. The diary count is the number of calendar pages.
        /// </summary>
        public async Task<int> GetHomeItemCountPerCategory(Attributes.HomeItemType type)
        {
            try
            {
                // Starts at 0, which is also what a type without a case returns.
                int count = 0;
                // The note and card services are resolved for every type. A missing registration
                // for either throws, so the result is 0 even for other categories.
                var noteService = _containerService.Resolve<INoteService>();
                var cardService = _containerService.Resolve<ICardService>();
                switch (type)
                {
                    case Attributes.HomeItemType.Note:
                        // AllCount() is called without an argument, unlike the deleted count,
                        // which passes true.
                        count = noteService.AllCount();
                        break;
                    case Attributes.HomeItemType.Card:
                        count = cardService.AllCount();
                        break;
                    case Attributes.HomeItemType.FlashCard:
                        var flashCardService = _containerService.Resolve<IFlashCardService>();
                        // The flashcard service is resolved only for the FlashCard category.
                        count = flashCardService.AllCount();
                        break;
                    case Attributes.HomeItemType.SharedFolder:
                        var sharedFoleService = _containerService.Resolve<ISharingDocumentService>();
                        // The shared tile counts with AllCount on the sharing document service,
                        // not with the parent listing used by ListOfHomeItemInSharedWithMe.
                        count = sharedFoleService.AllCount();
                        break;
                    case Attributes.HomeItemType.UnfiledFolder:
                        // GetUnfilledCount wraps the value in a DTO; only its Count is kept here.
                        count = (await GetUnfilledCount()).Count;
                        break;
                    case Attributes.HomeItemType.DairyRootFolder:
                        var agendaService = _containerService.Resolve<ICalendarPageService>();
                        // The diary category resolves ICalendarPageService, so it counts calendar
                        // pages.
                        count = agendaService.AllCount();
                        break;

                }
                // The count is returned as read, with no adjustment.
                return count;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Builds one count entry per home-screen tile. Recent and deleted entries are marked by
        /// their flags and carry no HomeTypeDef.
        /// </summary>
        public async Task<IEnumerable<HomeItemCountDTO>> ListOfHomeItemsCountPerCategory()
        {
            try
            {
                // Entries are appended in a fixed order: notes, cards, memos, flashcards, diary,
                // recent, shared, unfiled, reminders, deleted.
                var homeItemCountDTOs = new List<HomeItemCountDTO>();
                var noteService = _containerService.Resolve<INoteService>();
                var cardService = _containerService.Resolve<ICardService>();
                var memoPageService = _containerService.Resolve<IMemoPageService>();
                var flashCardService = _containerService.Resolve<IFlashCardService>();
                var agendaService = _containerService.Resolve<ICalendarPageService>();
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
                // The alert service supplies the reminders entry near the end of the list.
                var reminderService = _containerService.Resolve<IAlertService>();
                // Non-deleted counts use AllCount() without an argument.
                var notesCount = noteService.AllCount();
                var noteCount = new HomeItemCountDTO
                {
                    HomeTypeDef = Attributes.HomeItemType.Note,
                    Count = notesCount
                };
                homeItemCountDTOs.Add(noteCount);
                var cardsCount = cardService.AllCount();
                var cardCount = new HomeItemCountDTO
                {
                    HomeTypeDef = Attributes.HomeItemType.Card,
                    Count = cardsCount
                };
                homeItemCountDTOs.Add(cardCount);
                // Memo pages get their own entry with HomeTypeDef MemoPage.
                var memoPageCount = memoPageService.AllCount();
                var memoCount = new HomeItemCountDTO
                {
                    HomeTypeDef = Attributes.HomeItemType.MemoPage,
                    Count = memoPageCount
                };
                homeItemCountDTOs.Add(memoCount);
                // The flashcard entry counts flashcards, not flashcard folders.
                var flashCardCount = flashCardService.AllCount();
                var flashCardsCount = new HomeItemCountDTO
                {
                    HomeTypeDef = Attributes.HomeItemType.FlashCard,
                    Count = flashCardCount
                };
                homeItemCountDTOs.Add(flashCardsCount);
                // The diary entry counts calendar pages through ICalendarPageService.
                var agendaCount = agendaService.AllCount();
                var dairyCalendar = new HomeItemCountDTO
                {
                    HomeTypeDef = Attributes.HomeItemType.DairyRootFolder,
                    Count = agendaCount
                };
                homeItemCountDTOs.Add(dairyCalendar);
                // The recent count runs the full recent listing, including the sort and the cut,
                // just to take its length.
                var recentItemCount = await GetHomeItemCountForRecent();
                var recentCount = new HomeItemCountDTO
                {
                    Recent = true,
                    Count = recentItemCount
                };
                homeItemCountDTOs.Add(recentCount);
                // The shared entry uses the same AllCount call as GetHomeItemCountPerCategory.
                var sharedDocumentCount = sharingDocumentService.AllCount();
                var sharedDocuments = new HomeItemCountDTO
                {
                    HomeTypeDef = Attributes.HomeItemType.SharedFolder,
                    Count = sharedDocumentCount
                };
                homeItemCountDTOs.Add(sharedDocuments);
                // The unfiled entry is added only when GetUnfilledCount returns a DTO.
                var unfilledCount = await GetUnfilledCount();
                if (unfilledCount != null)
                {
                    homeItemCountDTOs.Add(unfilledCount);
                }
                // Reminders are counted as the alerts whose next alarm comes after the current UTC
                // time.
                var reminders = reminderService.ListOrderedNextAlarm(DateTimeOffset.UtcNow);
                // Count() enumerates the whole alert sequence returned by ListOrderedNextAlarm.
                var reminderHomeItemCountDto = new HomeItemCountDTO()
                {
                    HomeTypeDef = Attributes.HomeItemType.Reminders,
                    Count = reminders.Count()
                };
                homeItemCountDTOs.Add(reminderHomeItemCountDto);
                // The deleted count comes from GetHomeItemCountForDeleted, which returns 0 on its
                // own errors rather than failing this list.
                var deletedItemCount = await GetHomeItemCountForDeleted();
                // A deleted count of 0 may mean nothing is deleted or that counting failed, since
                // GetHomeItemCountForDeleted returns 0 in both cases.
                var deletedCount = new HomeItemCountDTO
                {
                    Deleted = true,
                    Count = deletedItemCount
                };
                homeItemCountDTOs.Add(deletedCount);
                // Any exception before this point discards every entry and returns null.
                return homeItemCountDTOs;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the number of entries ListOfRecentHomeItems yields, or 0 when it throws or
        /// returns null. For example, 12 recent notes and 5 recent memos give 17.
        /// </summary>
        public async Task<int> GetHomeItemCountForRecent()
        {
            try
            {
                // 0 is returned when the listing comes back null.
                int result = 0;
                // The count is the length of the capped recent list, so it is never more than 30.
                var homeItemDTOs = await ListOfRecentHomeItems();
                if (homeItemDTOs != null)
                {
                    result = homeItemDTOs.Count();
                }
                return result;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// There is no try/catch here, so an exception from any aggregation reaches the caller.
        /// GetHomeItemCountForRecent catches it and reports 0.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListOfRecentHomeItems()
        {
            // Collects the recent entries of all five categories before the shared sort.
            var listItemDTO = new List<HomeItemDTO>();
            // The five recent listings are synchronous calls; a null from any of them is skipped.
            var homeItemNoteRecents = _homeItemAggregation.ListRecentNoteHomeItems();
            if (homeItemNoteRecents != null)
            {
                listItemDTO.AddRange(homeItemNoteRecents);
            }
            // Recent cards are appended after recent notes, but the later sort removes this
            // grouping.
            var homeItemCardRecents = _homeItemAggregation.ListRecentCardHomeItems();
            if (homeItemCardRecents != null)
            {
                listItemDTO.AddRange(homeItemCardRecents);
            }
            // Recent flashcards come from their own listing.
            var homeItemFlashCardRecents = _homeItemAggregation.ListRecentFlashCardHomeItems();
            if (homeItemFlashCardRecents != null)
            {
                listItemDTO.AddRange(homeItemFlashCardRecents);
            }
            // Recent memo pages are merged in like the others.
            var homeItemMemoPageRecents = _homeItemAggregation.ListRecentMemoHomeItems();
            if (homeItemMemoPageRecents != null)
            {
                listItemDTO.AddRange(homeItemMemoPageRecents);
            }
            // Calendar pages are the last recent source.
            var homeItemCalendarPageRecents = _homeItemAggregation.ListRecentCalendarPageHomeItems();
            if(homeItemCalendarPageRecents != null)
            {
                listItemDTO.AddRange(homeItemCalendarPageRecents);
            }
            // The sort and cut only run when something was found, so an empty result is returned
            // as the same empty list.
            if (listItemDTO.Count() > 0)
            {
                // Items from all five categories are merged, sorted by LastUpdatedDate with the
                // newest first, and cut to 30. For example, 20 notes and 15 cards give the 30 most
                // recently updated of those 35.
                listItemDTO = listItemDTO.OrderByDescending(p => p.LastUpdatedDate).Take(30).ToList();
            }            
            // Task.FromResult only fits the async signature; nothing above is awaited.
            return await Task.FromResult(listItemDTO);
        }

        /// <summary>
        /// Lists unfiled items sorted by CreationDate, newest first. A null from the aggregation
        /// throws here and gives null.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListOfUnfilledHomeItems()
        {
            try
            {
                // Sorting happens here, so the order returned by UnfilledFolderContent is replaced
                // by CreationDate, newest first.
                return await Task.FromResult(_homeItemAggregation.UnfilledFolderContent().OrderByDescending(p => p.CreationDate).ToList());
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Wraps the unfiled entry's Count in a count DTO. A missing entry gives 0.
        /// </summary>
        private Task<HomeItemCountDTO> GetUnfilledCount()
        {
            try
            {
                // 0 is used when the unfiled entry is missing.
                var countValue = 0;
                // Uses the same UnfilledHomeItemDTO call that ListOfAllHomeItems adds to the home
                // list.
                var unfilledDTO = _homeItemAggregation.UnfilledHomeItemDTO();
                if (unfilledDTO != null)
                {
                    // The count is taken from the entry's own Count field rather than by listing
                    // the unfiled items.
                    countValue = unfilledDTO.Count;
                }
                // Task.FromResult makes the synchronous value awaitable for
                // GetHomeItemCountPerCategory and ListOfHomeItemsCountPerCategory.
                return Task.FromResult(new HomeItemCountDTO()
                {
                    HomeTypeDef = Attributes.HomeItemType.UnfiledFolder,
                    Count = countValue
                });
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the items that could not be moved. An empty list means all moved. On an
        /// exception the whole input comes back as failed.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> MoveListOfHomeItems(IEnumerable<HomeItemDTO> itemList, string destinationFolderId)
        {
            try
            {
                // Only failures are collected; an empty list on return means every item moved.
                var errorList = new List<HomeItemDTO>();
                if (itemList == null)
                {
                    return itemList;
                }
                // The type of the first item decides the handler for the whole batch, so all items
                // in one call should be of the same type. An empty list makes FirstOrDefault
                // return null; the exception is caught and the empty input comes back as the error
                // list.
                switch (itemList.FirstOrDefault().HomeTypeDef)
                {
                    case HomeItemType.Note:
                        // Notes, cards and flashcards are moved by shared per-type services, which
                        // take the whole batch and the destination id and return their own
                        // failures.
                        var sharedNoteService = _containerService.Resolve<ISharedNotesService>();
                        // The note service decides how the destination id is checked; nothing is
                        // validated here first.
                        var movedNoteItemDTo = await sharedNoteService.MoveNotes(itemList, destinationFolderId);
                        // Tracking is skipped when no analytics service is registered, so moves
                        // still work without one.
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            // The move is tracked once per batch for notes, not once per note.
                            analyticsService.TrackItemMove("Notes");
                        }
                        // The per-type service returns its own failure list, and it is passed on
                        // as-is.
                        errorList.AddRange(movedNoteItemDTo);
                        break;
                    case HomeItemType.Card:
                        var sharedCardService = _containerService.Resolve<ISharedCardsService>();
                        // Cards are moved as a batch through ISharedCardsService.
                        var movedCardItemDTo = await sharedCardService.MoveCards(itemList, destinationFolderId);
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            analyticsService.TrackItemMove("Index Cards");
                        }
                        errorList.AddRange(movedCardItemDTo);
                        break;
                    case HomeItemType.FlashCard:
                        var sharedFlashCardService = _containerService.Resolve<ISharedFlashCardsService>();
                        // Flashcards are moved as a batch through ISharedFlashCardsService.
                        var movedFlashCardItemDTo = await sharedFlashCardService.MoveFlashCards(itemList, destinationFolderId);
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            analyticsService.TrackItemMove("Flashcards");
                        }
                        errorList.AddRange(movedFlashCardItemDTo);
                        break;
                    case HomeItemType.FlashCardFolder:
                        // Folders are moved here directly through their own folder services rather
                        // than through a shared service.
                        var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
                        // Check if destination Folder exists
                        FlashCardFolder destinationFlashCardFolder = await flashCardFolderService.GetByIdAsync(destinationFolderId);
                        // The destination must be an existing folder of the same kind. Otherwise
                        // every item in the batch is reported as failed.
                        if (destinationFlashCardFolder != null)
                        {
                            // Source folders are loaded and updated one at a time, awaited in
                            // input order.
                            foreach (var item in itemList)
                            {
                                // Each source folder is reloaded by HomeItemId before its parent
                                // is changed.
                                FlashCardFolder flashCardFolder = await flashCardFolderService.GetByIdAsync(item.HomeItemId);
                                if (flashCardFolder != null)
                                {
                                    // Only ParentFolderId changes; the folder keeps its id and
                                    // contents.
                                    flashCardFolder.ParentFolderId = destinationFlashCardFolder.Id;
                                    // UpdateAsync writes the whole loaded entity back under its
                                    // own id.
                                    await flashCardFolderService.UpdateAsync(flashCardFolder.Id, flashCardFolder);
                                    // Analytics is tracked once per folder moved, and only when
                                    // the analytics service is registered.
                                    if (_containerService.IsRegistered<IAnalyticService>())
                                    {
                                        var analyticsService = _containerService.Resolve<IAnalyticService>();
                                        analyticsService.TrackItemMove("Flashcards Folders");
                                    }
                                } else
                                {
                                    // A source folder that is not found is reported back, and the
                                    // loop carries on with the rest.
                                    errorList.Add(item);
                                }
                            }
                        } else
                        {
                            errorList.AddRange(itemList);
                        }
                        break;
                    case HomeItemType.CardFolder:
                        // Card folders follow the same check-destination-then-loop pattern.
                        var cardFolderService = _containerService.Resolve<ICardFolderService>();
                        // Then we check if destination Folder exists
                        CardFolder destinationCardFolder = await cardFolderService.GetByIdAsync(destinationFolderId);
                        // A missing destination card folder fails the whole batch before any item
                        // is loaded.
                        if (destinationCardFolder != null)
                        {
                            foreach (var item in itemList)
                            {
                                // Each card folder is reloaded from storage by HomeItemId.
                                CardFolder cardFolder = await cardFolderService.GetByIdAsync(item.HomeItemId);
                                if (cardFolder != null)
                                {
                                    // The destination's stored Id is used, not the
                                    // destinationFolderId string passed in.
                                    cardFolder.ParentFolderId = destinationCardFolder.Id;
                                    // Each card folder is written back right after its parent
                                    // changes.
                                    await cardFolderService.UpdateAsync(cardFolder.Id, cardFolder);
                                    if (_containerService.IsRegistered<IAnalyticService>())
                                    {
                                        var analyticsService = _containerService.Resolve<IAnalyticService>();
                                        analyticsService.TrackItemMove("Index Cards Folders");
                                    }
                                } else
                                {
                                    errorList.Add(item);
                                }
                            }
                        } else
                        {
                            errorList.AddRange(itemList);
                        }
                        break;
                    case HomeItemType.NoteFolder:
                        // Note folders are moved the same way, with their own analytics label.
                        var noteFolderService = _containerService.Resolve<INoteFolderService>();
                        // Then we check if destination Folder exists
                        NoteFolder destinationNoteFolder = await noteFolderService.GetByIdAsync(destinationFolderId);
                        // Note folder moves need an existing note folder as the destination.
                        if (destinationNoteFolder != null)
                        {
                            foreach (var item in itemList)
                            {
                                // A note folder that is not found is reported back and the loop
                                // continues.
                                NoteFolder noteFolder = await noteFolderService.GetByIdAsync(item.HomeItemId);
                                if (noteFolder != null)
                                {
                                    // Only ParentFolderId changes, so the note folder keeps its id
                                    // and contents.
                                    noteFolder.ParentFolderId = destinationNoteFolder.Id;
                                    await noteFolderService.UpdateAsync(noteFolder.Id, noteFolder);
                                    if (_containerService.IsRegistered<IAnalyticService>())
                                    {
                                        var analyticsService = _containerService.Resolve<IAnalyticService>();
                                        analyticsService.TrackItemMove("Note Folders");
                                    }
                                } else
                                {
                                    errorList.Add(item);
                                }
                                
                            }
                        } else
                        {
                            errorList.AddRange(itemList);
                        }
                        break;
                    // Types without a move path, such as memos or pages, are all returned as
                    // failed.
                    default:
                        errorList.AddRange(itemList);
                        break;
                }
                // On success this holds only the items that failed, in the order they were found.
                return errorList;
            }
            catch (Exception)
            {
                return itemList;
            }
        }

        /// <summary>
        /// Same contract as MoveListOfHomeItems, but on an exception it returns null rather than
        /// the input. Callers must handle both a null result and a non-empty one.
        /// </summary>
        public async Task<IEnumerable<SharedItemDTO>> MoveListOfHomeItemsFromShareWithMe(IEnumerable<SharedItemDTO> itemList, string destinationFolderId, CancellationToken cancellationToken = default)
        {
            try
            {
                // Collects the shared items that could not be moved.
                var errorList = new List<SharedItemDTO>();
                if (itemList == null)
                {
                    return itemList;
                }
                var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
                var blobFileSynchroAggregation = new BlobFileSynchroAggregation(_containerService);
                // The shared type of the first item decides the handler for all items. An empty
                // list throws inside, is caught, and returns null.
                switch (itemList.FirstOrDefault().SharedType)
                {
                    // Zip shares and plain JSON shares have separate move methods on the move
                    // aggregation, and the cancellation token is passed to each.
                    case Attributes.SharedItemType.NoteZip:
                        // Note zips are moved as one batch into destinationFolderId.
                        var movedSharedNoteItemDTO = await _moveSharedItemAggregation.MoveSharedNotesZipInFolder(itemList, destinationFolderId, cancellationToken);
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            analyticsService.TrackItemMove("Shared Notes");
                        }
                        // A null failure list would make AddRange throw, and the catch would then
                        // return null.
                        errorList.AddRange(movedSharedNoteItemDTO);
                        break;
                    case Attributes.SharedItemType.CardZip:
                        // Card zips move through MoveSharedCardsZipInFolder.
                        var movedSharedCardItemDTO = await _moveSharedItemAggregation.MoveSharedCardsZipInFolder(itemList, destinationFolderId, cancellationToken);
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            analyticsService.TrackItemMove("Shared Index Cards");
                        }
                        errorList.AddRange(movedSharedCardItemDTO);
                        break;
                    case Attributes.SharedItemType.FlashCardZip:
                        // Single flashcard zips move through MoveSharedFlashCardZipInFolder.
                        var movedSharedFlashCardItemDTO = await _moveSharedItemAggregation.MoveSharedFlashCardZipInFolder(itemList, destinationFolderId, cancellationToken);
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            analyticsService.TrackItemMove("Shared Flashcards");
                        }
                        errorList.AddRange(movedSharedFlashCardItemDTO);
                        break;
                    case Attributes.SharedItemType.FlashCardFolderZip:
                        // Flashcard folder zips have their own move method and analytics label.
                        var movedSharedFlashCardFolderItemDTO = await _moveSharedItemAggregation.MoveSharedFlashCardFolderZipInFolder(itemList, destinationFolderId, cancellationToken);
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            analyticsService.TrackItemMove("Shared Flashcards Folders");
                        }
                        errorList.AddRange(movedSharedFlashCardFolderItemDTO);
                        break;
                    // Plain note shares use the "Shared Notes" label as note zips do, so analytics
                    // does not tell the two apart.
                    case Attributes.SharedItemType.Note:
                        var movedSharedJsonNoteItemDTO = await _moveSharedItemAggregation.MoveSharedNotesInFolder(itemList, destinationFolderId, cancellationToken);
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            analyticsService.TrackItemMove("Shared Notes");
                        }
                        errorList.AddRange(movedSharedJsonNoteItemDTO);
                        break;
                    case Attributes.SharedItemType.Card:
                        // Plain card shares move through MoveSharedCardsInFolder.
                        var movedSharedJsonCardItemDTO = await _moveSharedItemAggregation.MoveSharedCardsInFolder(itemList, destinationFolderId, cancellationToken);
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            analyticsService.TrackItemMove("Shared Index Cards");
                        }
                        errorList.AddRange(movedSharedJsonCardItemDTO);
                        break;
                    case Attributes.SharedItemType.FlashCard:
                        // Plain flashcard shares move through MoveSharedFlashCardInFolder.
                        var movedSharedJsonFlashCardItemDTO = await _moveSharedItemAggregation.MoveSharedFlashCardInFolder(itemList, destinationFolderId, cancellationToken);
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            analyticsService.TrackItemMove("Shared Flashcards");
                        }
                        errorList.AddRange(movedSharedJsonFlashCardItemDTO);
                        break;
                    // A FlashCardDeck shared type is moved through the flashcard folder method.
                    case Attributes.SharedItemType.FlashCardDeck:
                        var movedSharedJsonFlashCardFolderItemDTO = await _moveSharedItemAggregation.MoveSharedFlashCardFolderInFolder(itemList, destinationFolderId, cancellationToken);
                        if (_containerService.IsRegistered<IAnalyticService>())
                        {
                            var analyticsService = _containerService.Resolve<IAnalyticService>();
                            analyticsService.TrackItemMove("Shared Flashcards Folders");
                        }
                        errorList.AddRange(movedSharedJsonFlashCardFolderItemDTO);
                        break;
                    // A shared type with no move path returns the whole batch as failed.
                    default:
                        errorList.AddRange(itemList);
                        break;
                }
                // An empty list means every shared item was moved.
                return errorList;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Renames notes, cards and the three folder kinds. It returns true only when the item was
        /// found and updated. Other types return false.
        /// </summary>
        public async Task<bool> UpdateHomeItemTitle(HomeItemDTO homeItemDTO, string newTitle)
        {
            // Stays false for types without a case and for items that are not found.
            bool returnValue = false;
            // Resolved outside the try, so a missing analytics registration throws to the caller
            // instead of returning false.
            var analyticService = _containerService.Resolve<IAnalyticService>();
            try
            {

                // A null homeItemDTO throws on this read and is caught, returning false.
                switch (homeItemDTO.HomeTypeDef)
                {
                    case Attributes.HomeItemType.Note:
                        // Rename tracking happens before the lookup, so it is recorded even when
                        // the item is missing.
                        analyticService.TrackItemRename("Notes");
                        var noteService = _containerService.Resolve<INoteService>();
                        Note noteGetResult = await noteService.GetByIdAsync(homeItemDTO.HomeItemId);
                        if (noteGetResult != null)
                        {
                            // Only Title changes; the loaded entity is written back whole by
                            // UpdateAsync.
                            noteGetResult.Title = newTitle;
                            await noteService.UpdateAsync(noteGetResult.Id, noteGetResult);
                            returnValue = true;
                        }
                        break;
                    case Attributes.HomeItemType.NoteFolder:
                        // Folders are tracked with TrackFolderRename and items with
                        // TrackItemRename, using the same category labels.
                        analyticService.TrackFolderRename("Notes");
                        var noteFolderService = _containerService.Resolve<INoteFolderService>();
                        NoteFolder noteFolderGetResult = await noteFolderService.GetByIdAsync(homeItemDTO.HomeItemId);
                        if (noteFolderGetResult != null)
                        {
                            noteFolderGetResult.Title = newTitle;
                            await noteFolderService.UpdateAsync(noteFolderGetResult.Id, noteFolderGetResult);
                            returnValue = true;
                        }
                        break;
                    case Attributes.HomeItemType.Card:
                        // Cards are tracked under "Index Cards", matching the create and move
                        // labels.
                        analyticService.TrackItemRename("Index Cards");
                        var cardService = _containerService.Resolve<ICardService>();
                        Card cardGetResult = await cardService.GetByIdAsync(homeItemDTO.HomeItemId);
                        if (cardGetResult != null)
                        {
                            cardGetResult.Title = newTitle;
                            await cardService.UpdateAsync(cardGetResult.Id, cardGetResult);
                            returnValue = true;
                        }
                        break;
                    case Attributes.HomeItemType.CardFolder:
                        // Card folder renames are tracked before the folder is loaded.
                        analyticService.TrackFolderRename("Index Cards");
                        var cardFolderService = _containerService.Resolve<ICardFolderService>();
                        CardFolder cardFolderGetResult = await cardFolderService.GetByIdAsync(homeItemDTO.HomeItemId);
                        if (cardFolderGetResult != null)
                        {
                            cardFolderGetResult.Title = newTitle;
                            await cardFolderService.UpdateAsync(cardFolderGetResult.Id, cardFolderGetResult);
                            returnValue = true;
                        }
                        break;
                    case Attributes.HomeItemType.FlashCardFolder:
                        // Flashcard folders are renamed in place; their flashcards are left as
                        // they are.
                        analyticService.TrackFolderRename("Flashcards");
                        var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
                        FlashCardFolder flashCardFolderGetResult = await flashCardFolderService.GetByIdAsync(homeItemDTO.HomeItemId);
                        if (flashCardFolderGetResult != null)
                        {
                            flashCardFolderGetResult.Title = newTitle;
                            await flashCardFolderService.UpdateAsync(flashCardFolderGetResult.Id, flashCardFolderGetResult);
                            returnValue = true;
                        }
                        break;
                    default:
                        returnValue = false;
                        break;
                }
                // True means UpdateAsync was reached without throwing.
                return returnValue;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// A null newColor is stored as null on the item. Only notes, cards and the three folder
        /// kinds can be recoloured; other types return false.
        /// </summary>
        public async Task<bool> UpdateHomeItemFolderColor(HomeItemDTO homeItemDTO, int? newColor)
        {
            try
            {
                // Stays false unless one of the five cases finds and updates the item.
                bool returnValue = false;
                // Recolouring records no analytics, unlike renaming.
                switch (homeItemDTO.HomeTypeDef)
                {
                    case Attributes.HomeItemType.Note:
                        var noteService = _containerService.Resolve<INoteService>();
                        Note noteGetResult = await noteService.GetByIdAsync(homeItemDTO.HomeItemId);
                        if (noteGetResult != null)
                        {
                            // Only ColorValue changes before the whole note is written back.
                            noteGetResult.ColorValue = newColor;
                            await noteService.UpdateAsync(noteGetResult.Id, noteGetResult);
                            returnValue = true;
                        }
                        break;
                    case Attributes.HomeItemType.NoteFolder:
                        var noteFolderService = _containerService.Resolve<INoteFolderService>();
                        NoteFolder noteFolderGetResult = await noteFolderService.GetByIdAsync(homeItemDTO.HomeItemId);
                        if (noteFolderGetResult != null)
                        {
                            // Note folders take the same nullable colour value.
                            noteFolderGetResult.ColorValue = newColor;
                            await noteFolderService.UpdateAsync(noteFolderGetResult.Id, noteFolderGetResult);
                            returnValue = true;
                        }
                        break;
                    case Attributes.HomeItemType.Card:
                        var cardService = _containerService.Resolve<ICardService>();
                        Card cardGetResult = await cardService.GetByIdAsync(homeItemDTO.HomeItemId);
                        if (cardGetResult != null)
                        {
                            // Cards store the colour on ColorValue like notes.
                            cardGetResult.ColorValue = newColor;
                            await cardService.UpdateAsync(cardGetResult.Id, cardGetResult);
                            returnValue = true;
                        }
                        break;
                    case Attributes.HomeItemType.CardFolder:
                        var cardFolderService = _containerService.Resolve<ICardFolderService>();
                        CardFolder cardFolderGetResult = await cardFolderService.GetByIdAsync(homeItemDTO.HomeItemId);
                        if (cardFolderGetResult != null)
                        {
                            // Card folders are recoloured by loading, setting ColorValue and
                            // updating.
                            cardFolderGetResult.ColorValue = newColor;
                            await cardFolderService.UpdateAsync(cardFolderGetResult.Id, cardFolderGetResult);
                            returnValue = true;
                        }
                        break;
                    case Attributes.HomeItemType.FlashCardFolder:
                        var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
                        FlashCardFolder flashCardFolderGetResult = await flashCardFolderService.GetByIdAsync(homeItemDTO.HomeItemId);
                        if (flashCardFolderGetResult != null)
                        {
                            // Flashcard folders follow the same load, set and update steps.
                            flashCardFolderGetResult.ColorValue = newColor;
                            await flashCardFolderService.UpdateAsync(flashCardFolderGetResult.Id, flashCardFolderGetResult);
                            returnValue = true;
                        }
                        break;
                    default:
                        returnValue = false;
                        break;
                }
                // True only after an UpdateAsync call has completed.
                return returnValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Overload without a token; it forwards with a token that never cancels.
        /// </summary>
        public async Task<IEnumerable<SharedItemDTO>> MoveListOfHomeItemsFromShareWithMe(IEnumerable<SharedItemDTO> itemList, string destinationFolderId)
        {
            // A two-argument call binds to this overload rather than the one with an optional
            // token, since C# prefers the candidate that needs no defaults filled in.
            return await MoveListOfHomeItemsFromShareWithMe(itemList, destinationFolderId, default(CancellationToken));
        }
    }
}
