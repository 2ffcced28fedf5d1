/*
 * Manages calendar events, links notes, cards, flashcards and their folders to them, and keeps
 * mobile local reminders in step with event changes. Calendar reads and writes go through a
 * CalendarEventAggregation built once from the container. The item services and the mobile
 * platform handler are resolved from the container on each call. An item is attached to an event
 * through a note event: its NoteEventId holds the note event's id, and clearing that field
 * detaches it. Update, create and remove compare the old and new IsNotified, start date and alert
 * delay, then add, remove or replace the notification stored under the event id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Aggregations;
using main_shared.Domain.Plateform;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Calendar;
using mobile_handler.Domain.Platform.Handlers;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;


namespace main_shared.Services
{
    /// <summary>
    /// The item services, settings service and mobile handler are not held as fields. Each method
    /// resolves the ones it needs from the container when it runs.
    /// </summary>
    public class SharedCalendarEventService : ISharedCalendarEventService
    {
        // container
        private readonly IContainer _containerService;
        // calendar aggregation
        private readonly ICalendarEventAggregation _calendarAggregation;
        // mapper aggregation
        private readonly IMapperAggregation _mapperAggregation;

        // constructor
        public SharedCalendarEventService(IContainer containerService)
        {
            // The container is kept because most methods resolve their services from it at call
            // time rather than in this constructor.
            _containerService = containerService;
            // The calendar aggregation gets the same container, so it can reach the services it
            // needs itself.
            _calendarAggregation = new CalendarEventAggregation(_containerService);
            // The mapper turns the entity lists returned by the item services into HomeItemDTO
            // lists in _ListHomeItemWithNoteEvent.
            _mapperAggregation = new MapperAggregation();
        }

        // add a mobile local notification
        private async Task _AddMobileLocalNotification(CalendarEventDTO calendarEvent)
        {
            // Every setting below is checked with IsPropertyExitsAsync before it is read, so a
            // missing key keeps the default set just before it.
            var settingService = _containerService.Resolve<ISettingsPlatformService>();
            if(await settingService.IsPropertyExitsAsync("$S_Language"))
            {
                await settingService.GetPropertyToStringAsync("$S_Language");
            }

            // Reminders stay off unless the stored flag exists and is true. When this ends false,
            // nothing is scheduled, but the subtitle and id below are still computed.
            bool bActive = false;
            if (await settingService.IsPropertyExitsAsync("$B_cReminderPopupActive"))
            {
                bActive = (await settingService.GetPropertyToBoolAsync("$B_cReminderPopupActive")).Value;
            }

            // The sound flag only affects the notification when reminders are active; it defaults
            // to silent.
            bool bActiveSound = false;
            if (await settingService.IsPropertyExitsAsync("$B_SoundAlertsActive"))
            {
                bActiveSound = (await settingService.GetPropertyToBoolAsync("$B_SoundAlertsActive")).Value;
            }

            // This fixed English title is used when no localized reminder title is stored.
            string title = "You have a reminder";
            if (await settingService.IsPropertyExitsAsync("$S_YouHaveAReminder"))
            {
                title = await settingService.GetPropertyToStringAsync("$S_YouHaveAReminder");
            }

            string subTitle = "";
            string id = "";
            // Keeps the subtitle to at most 30 characters. For example, a 40-character title
            // becomes its first 27 characters plus "...", which is 30 in all. A 30-character title
            // is kept as is, and a null title becomes "Calendar Event".
            string calendarEventTitle = calendarEvent.Title != null ? (calendarEvent.Title.Length <= 30 ? calendarEvent.Title : calendarEvent.Title.Substring(0, 27) + "...") : "Calendar Event";
            // For any event type other than the three checked below, the subtitle and id stay
            // empty and the type stays Unknown.
            MobileNotificationType notificationType = MobileNotificationType.Unknown;
            // The three type checks are exclusive, so at most one of them sets subtitle, id and
            // notification type. The id is the event's own id, and RemoveNotification later uses
            // that same id to cancel it.
            if (calendarEvent.Type == CalendarType.NoteEvent)
            {
                subTitle = calendarEventTitle ?? "";
                id = calendarEvent.Id;
                notificationType = MobileNotificationType.CalendarEventNote;
            }
            if (calendarEvent.Type == CalendarType.Appointment)
            {
                subTitle = calendarEventTitle ?? "";
                id = calendarEvent.Id;
                notificationType = MobileNotificationType.CalendarEventAppointment;
            }
            if (calendarEvent.Type == CalendarType.EventExternal)
            {
                subTitle = calendarEventTitle ?? "";
                id = calendarEvent.Id;
                notificationType = MobileNotificationType.CalendarEventExternal;
            }

            // notification
            if (bActive)
            {
                // The platform handler is resolved only when a notification is actually scheduled.
                var mobilePlateformHandler = _containerService.Resolve<IMobilePlatformHandler>();
                // The shared notification type is cast to the handler's enum by its underlying
                // integer value, so the two enums must keep matching values. Start date and alert
                // delay are passed separately, so the handler works out when the reminder fires.
                await mobilePlateformHandler.AddNotification(title, subTitle, id, (mobile_handler.Domain.Models.Attributes.MobileLocalNotificationType)notificationType, calendarEvent.StartDate, calendarEvent.AlertDelayMinutes, bActiveSound, default(System.Threading.CancellationToken));
            }
        }

        // list home items for a noteevent
        public IEnumerable<HomeItemDTO> _ListHomeItemWithNoteEvent(HomeItemType type, string noteeventid)
        {
            // Any exception from resolving a service, listing or mapping is swallowed, and the
            // method returns null instead of a list. Callers check for null before using the
            // result.
            try
            {
                // Starts as an empty list, so a type with no case below returns an empty list
                // rather than null.
                IEnumerable<HomeItemDTO> listData = new List<HomeItemDTO>();

                // Each case resolves the service for one item type and asks it for the items whose
                // NoteEventId matches noteeventid, then maps them to HomeItemDTOs. The item types
                // differ, so each case needs its own mapper overload.
                switch (type)
                {
                    case HomeItemType.Note:
                        {
                            var objDataListing = _containerService.Resolve<INoteService>().ListNotOrderedByNoteEvent(noteeventid);
                            listData = _mapperAggregation.MapperList(objDataListing);
                            break;
                        }
                    case HomeItemType.Card:
                        {
                            var objDataListing = _containerService.Resolve<ICardService>().ListNotOrderedByNoteEvent(noteeventid);
                            listData = _mapperAggregation.MapperList(objDataListing);
                            break;
                        }
                    case HomeItemType.FlashCard:
                        {
                            var objDataListing = _containerService.Resolve<IFlashCardService>().ListNotOrderedByNoteEvent(noteeventid);
                            listData = _mapperAggregation.MapperList(objDataListing);
                            break;
                        }
                    case HomeItemType.NoteFolder:
                        {
                            var objDataListing = _containerService.Resolve<INoteFolderService>().ListNotOrderedByNoteEvent(noteeventid);
                            listData = _mapperAggregation.MapperList(objDataListing);
                            break;
                        }
                    case HomeItemType.CardFolder:
                        {
                            var objDataListing = _containerService.Resolve<ICardFolderService>().ListNotOrderedByNoteEvent(noteeventid);
                            listData = _mapperAggregation.MapperList(objDataListing);
                            break;
                        }
                    case HomeItemType.FlashCardFolder:
                        {
                            var objDataListing = _containerService.Resolve<IFlashCardFolderService>().ListNotOrderedByNoteEvent(noteeventid);
                            listData = _mapperAggregation.MapperList(objDataListing);
                            break;
                        }
                    // Types with no matching service fall through here and leave the empty list.
                    default: break;
                }

                return listData;
            }
            catch (Exception)
            {
            }

            return null;
        }

        // link note to note event
        public async Task<bool> _LinkNoteToNoteEvent(string noteId, string noteeventid, bool unlink = false)
        {
            // All six link methods follow this pattern for their own item type: load by id, change
            // NoteEventId only when the current state allows it, save, and report whether anything
            // changed.
            var noteService = _containerService.Resolve<INoteService>();

            // get note
            var objNote = await noteService.GetByIdAsync(noteId);
            // An id with no stored note gives false and nothing is written.
            if (objNote != null)
            {
                // Linking happens only when the note has no event yet, and unlinking only when it
                // has one. For example, a note already linked to event A, asked to link to event
                // B, returns false and keeps A. Callers must unlink first to move an item.
                // Unlinking clears any link, whatever noteeventid holds, so callers may pass null.
                if ((!string.IsNullOrEmpty(objNote.NoteEventId) && unlink) ||
                    ((string.IsNullOrEmpty(objNote.NoteEventId) && !unlink)))
                {
                    // link or unlink
                    if (!unlink)
                    {
                        // The new link is saved by the update call below; the loaded object alone
                        // does not change the store.
                        objNote.NoteEventId = noteeventid;
                    }
                    else
                    {
                        objNote.NoteEventId = null;
                    }

                    // update
                    await noteService.UpdateAsync(objNote.Id, objNote);
                    // True means the stored NoteEventId changed in the requested direction.
                    return true;
                }
                // The note is already in the requested state, so nothing is saved and the result
                // is false.
                return false;
            }
            else
            {
                return false;
            }
        }

        // link card to note event
        public async Task<bool> _LinkCardToNoteEvent(string cardId, string noteeventid, bool unlink = false)
        {
            // Same rule as _LinkNoteToNoteEvent: an existing card link is never overwritten, and
            // unlink clears whatever link is present.
            var cardService = _containerService.Resolve<ICardService>();

            // get card
            var objCard = await cardService.GetByIdAsync(cardId);
            if (objCard != null)
            {
                // Links only when the card has no NoteEventId and unlink is false. Unlinks only
                // when it has one and unlink is true. Otherwise it returns false without saving.
                if ((!string.IsNullOrEmpty(objCard.NoteEventId) && unlink) ||
                    ((string.IsNullOrEmpty(objCard.NoteEventId) && !unlink)))
                {
                    // link or unlink
                    if (!unlink)
                    {
                        objCard.NoteEventId = noteeventid;
                    }
                    else
                    {
                        objCard.NoteEventId = null;
                    }

                    // update
                    await cardService.UpdateAsync(objCard.Id, objCard);

                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        // link flashcard to note event
        public async Task<bool> _LinkFlashCardToNoteEvent(string flashcardId, string noteeventid, bool unlink = false)
        {
            // Same load, check, update and report sequence as the note version, applied to
            // flashcards.
            var flashcardService = _containerService.Resolve<IFlashCardService>();

            // get flashcard
            var objFlashCard = await flashcardService.GetByIdAsync(flashcardId);
            if (objFlashCard != null)
            {
                // A flashcard already linked elsewhere is left alone when linking, and an unlinked
                // one gives false when unlinking.
                if ((!string.IsNullOrEmpty(objFlashCard.NoteEventId) && unlink) ||
                    ((string.IsNullOrEmpty(objFlashCard.NoteEventId) && !unlink)))
                {
                    // link or unlink
                    if (!unlink)
                    {
                        objFlashCard.NoteEventId = noteeventid;
                    }
                    else
                    {
                        objFlashCard.NoteEventId = null;
                    }

                    // update
                    await flashcardService.UpdateAsync(objFlashCard.Id, objFlashCard);
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        // link cardfolder to note event
        public async Task<bool> _LinkCardFolderToNoteEvent(string cardfolderId, string noteeventid, bool unlink = false)
        {
            // Same pattern for card folders. Only the folder's own NoteEventId is changed, and
            // nothing here touches the items inside it.
            var cardFolderService = _containerService.Resolve<ICardFolderService>();

            // get cardfolder
            var objCardFolder = await cardFolderService.GetByIdAsync(cardfolderId);
            if (objCardFolder != null)
            {
                // Links only an unlinked folder and unlinks only a linked one. Any other
                // combination returns false without saving.
                if ((!string.IsNullOrEmpty(objCardFolder.NoteEventId) && unlink) ||
                    ((string.IsNullOrEmpty(objCardFolder.NoteEventId) && !unlink)))
                {
                    // link or unlink
                    if (!unlink)
                    {
                        objCardFolder.NoteEventId = noteeventid;
                    }
                    else
                    {
                        objCardFolder.NoteEventId = null;
                    }

                    // update
                    await cardFolderService.UpdateAsync(objCardFolder.Id, objCardFolder);
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        // link notefolder to note event
        public async Task<bool> _LinkNoteFolderToNoteEvent(string notefolderId, string noteeventid, bool unlink = false)
        {
            // Same pattern for note folders; the folder's own NoteEventId is the only field
            // written.
            var noteFolderService = _containerService.Resolve<INoteFolderService>();

            // get notefolder
            var objNoteFolder = await noteFolderService.GetByIdAsync(notefolderId);
            if (objNoteFolder != null)
            {
                // The folder is written only when its current link state differs from the one
                // requested.
                if ((!string.IsNullOrEmpty(objNoteFolder.NoteEventId) && unlink) ||
                    ((string.IsNullOrEmpty(objNoteFolder.NoteEventId) && !unlink)))
                {
                    // link or unlink
                    if (!unlink)
                    {
                        objNoteFolder.NoteEventId = noteeventid;
                    }
                    else
                    {
                        objNoteFolder.NoteEventId = null;
                    }

                    // update
                    await noteFolderService.UpdateAsync(objNoteFolder.Id, objNoteFolder);
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        // link flashcardfolder to note event
        public async Task<bool> _LinkFlashCardFolderToNoteEvent(string flashcardfolderId, string noteeventid, bool unlink = false)
        {
            // Same pattern for flashcard folders.
            var flashcardFolderService = _containerService.Resolve<IFlashCardFolderService>();

            // get flashcardfolder
            var objFlashCardFolder = await flashcardFolderService.GetByIdAsync(flashcardfolderId);
            if (objFlashCardFolder != null)
            {
                // A folder already linked is never relinked here; unlinking first clears the way.
                if ((!string.IsNullOrEmpty(objFlashCardFolder.NoteEventId) && unlink) ||
                    ((string.IsNullOrEmpty(objFlashCardFolder.NoteEventId) && !unlink)))
                {
                    // link or unlink
                    if (!unlink)
                    {
                        objFlashCardFolder.NoteEventId = noteeventid;
                    }
                    else
                    {
                        objFlashCardFolder.NoteEventId = null;
                    }

                    // update
                    await flashcardFolderService.UpdateAsync(objFlashCardFolder.Id, objFlashCardFolder);

                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        // unlink all attachments
        public async Task _UnLinkAllAttachments(string noteeventId)
        {
            // Goes through all six item types in turn. For each, it finds every item whose
            // NoteEventId equals this note event and clears it through the matching link method
            // with unlink set. Items linked to other events are not touched.
            var listData = _ListHomeItemWithNoteEvent(HomeItemType.Note, noteeventId);
            // A null list, which _ListHomeItemWithNoteEvent returns when listing fails, or an
            // empty list skips that type. Count() enumerates the sequence before the loop
            // enumerates it again.
            if (listData != null && listData.Count() > 0)
            {
                foreach (var homeItem in listData)
                {
                    // Each item is reloaded by id and saved one at a time in sequence. The return
                    // value is ignored, so an item that has already vanished is simply skipped.
                    await _LinkNoteToNoteEvent(homeItem.HomeItemId, noteeventId, true);
                }
            }

            // The same listing variable is reused for each type in turn.
            listData = _ListHomeItemWithNoteEvent(HomeItemType.Card, noteeventId);
            if (listData != null && listData.Count() > 0)
            {
                foreach (var homeItem in listData)
                {
                    await _LinkCardToNoteEvent(homeItem.HomeItemId, noteeventId, true);
                }
            }

            listData = _ListHomeItemWithNoteEvent(HomeItemType.FlashCard, noteeventId);
            if (listData != null && listData.Count() > 0)
            {
                foreach (var homeItem in listData)
                {
                    await _LinkFlashCardToNoteEvent(homeItem.HomeItemId, noteeventId, true);
                }
            }

            listData = _ListHomeItemWithNoteEvent(HomeItemType.NoteFolder, noteeventId);
            if (listData != null && listData.Count() > 0)
            {
                foreach (var homeItem in listData)
                {
                    await _LinkNoteFolderToNoteEvent(homeItem.HomeItemId, noteeventId, true);
                }
            }

            listData = _ListHomeItemWithNoteEvent(HomeItemType.CardFolder, noteeventId);
            if (listData != null && listData.Count() > 0)
            {
                foreach (var homeItem in listData)
                {
                    await _LinkCardFolderToNoteEvent(homeItem.HomeItemId, noteeventId, true);
                }
            }

            listData = _ListHomeItemWithNoteEvent(HomeItemType.FlashCardFolder, noteeventId);
            if (listData != null && listData.Count() > 0)
            {
                foreach (var homeItem in listData)
                {
                    await _LinkFlashCardFolderToNoteEvent(homeItem.HomeItemId, noteeventId, true);
                }
            }
        }

        // Unlink all attachment for a list of home items
        public async Task _UnLinkAllAttachmentOnAHomeItem(IEnumerable<HomeItemDTO> listHomeItem)
        {
            // Unlike _UnLinkAllAttachments, this clears the current link of each given item,
            // whatever event it points to. That frees the items so they can be linked to a new
            // event.
            if (listHomeItem != null && listHomeItem.Count() > 0)
            {
                // Each item is matched against the six types. Items of any other type are passed
                // over.
                foreach (var item in listHomeItem)
                {
                    if (item.HomeTypeDef == HomeItemType.Note)
                    {
                        // Null is passed as the event id because unlinking ignores it and just
                        // clears NoteEventId.
                        await _LinkNoteToNoteEvent(item.HomeItemId, null, true);
                    }
                    if (item.HomeTypeDef == HomeItemType.Card)
                    {
                        await _LinkCardToNoteEvent(item.HomeItemId, null, true);
                    }
                    if (item.HomeTypeDef == HomeItemType.FlashCard)
                    {
                        await _LinkFlashCardToNoteEvent(item.HomeItemId, null, true);
                    }
                    if (item.HomeTypeDef == HomeItemType.NoteFolder)
                    {
                        await _LinkNoteFolderToNoteEvent(item.HomeItemId, null, true);
                    }
                    if (item.HomeTypeDef == HomeItemType.CardFolder)
                    {
                        await _LinkCardFolderToNoteEvent(item.HomeItemId, null, true);
                    }
                    if (item.HomeTypeDef == HomeItemType.FlashCardFolder)
                    {
                        await _LinkFlashCardFolderToNoteEvent(item.HomeItemId, null, true);
                    }
                }
            }
        }

        // is card or note linked to event
        public async Task<bool> IsCardOrNoteLinkedToEvent(HomeItemDTO homeItem, CalendarEventDTO calendarEvent)
        {
            // Answers whether the given item is attached to the note event that belongs to
            // calendarEvent. The item is reloaded from its service and its stored NoteEventId is
            // compared with the note event's id.
            bool bFound = false;
            // No event, or no note event found for it, gives false without looking up the item.
            if (calendarEvent == null)
            {
                return false;
            }

            // The aggregation maps the calendar event to its note event. It may return null, for
            // example when nothing has been linked to that event yet.
            var noteEvent = await _calendarAggregation.GetNoteEvent(calendarEvent);
            if (noteEvent == null)
            {
                return false;
            }

            // Only Note and Card items are looked up here. Every other item type leaves the result
            // false.
            if (homeItem.HomeTypeDef == HomeItemType.Note)
            {
                var notesrv = _containerService.Resolve<INoteService>();
                var objdata = await notesrv.GetByIdAsync(homeItem.HomeItemId);
                if (objdata != null && objdata.NoteEventId == noteEvent.Id)
                {
                    return true;
                }
            }
            if (homeItem.HomeTypeDef == HomeItemType.Card)
            {
                var cardsrv = _containerService.Resolve<ICardService>();
                var objdata = await cardsrv.GetByIdAsync(homeItem.HomeItemId);
                if (objdata != null && objdata.NoteEventId == noteEvent.Id)
                {
                    return true;
                }
            }
            return bFound;
        }

        // is any calendar event exist to link home items
        public async Task<bool> IsAnyCalendarEventToLink()
        {
            // Delegates to the calendar aggregation, which decides which events can take links.
            return await _calendarAggregation.IsAnyCalendarEventToLink();
        }

        // link homeitems to a note event
        public async Task<bool> LinkHomeItemToCalendarEvent(IEnumerable<HomeItemDTO> listHomeItem, CalendarEventDTO calendarEvent, bool modeHomeItem = false)
        {
            // Starts true and is ANDed with each link result, so one item that fails to link makes
            // the whole result false.
            bool bAllLinked = true;

            if (calendarEvent == null)
            {
                // Without an event there is nothing to link to, and nothing is unlinked.
                return false;
            }

            // Items are linked to a note event rather than to the calendar event itself. One is
            // created on demand when the event has none yet.
            var noteEvent = await _calendarAggregation.GetNoteEvent(calendarEvent);

            if (noteEvent == null)
            {
                noteEvent = await _calendarAggregation.CreateNoteEvent(calendarEvent);
            }

            // unlink all attached element
            if (modeHomeItem)
            {
                await _UnLinkAllAttachmentOnAHomeItem(listHomeItem);   
            }
            else
            {
                await _UnLinkAllAttachments(noteEvent.Id);
            }
            

            if (noteEvent == null)
            {
                return false;
            }

            // A null or empty list returns false. In event mode, the unlink above has already
            // cleared the event's attachments by this point.
            if (listHomeItem == null || listHomeItem.Count() == 0)
            {
                return false;
            }

            // In event mode, an item still linked to another event makes its link call return
            // false, and so the overall result becomes false. For example, a note tied to event A,
            // linked in event mode to event B, stays on A and the method returns false.
            foreach (var item in listHomeItem)
            {
                switch (item.HomeTypeDef)
                {
                    case HomeItemType.Note:
                        {
                            var result = await _LinkNoteToNoteEvent(item.HomeItemId, noteEvent.Id);
                            bAllLinked &= result;
                            break;
                        }
                    case HomeItemType.Card:
                        {
                            var result = await _LinkCardToNoteEvent(item.HomeItemId, noteEvent.Id);
                            bAllLinked &= result;
                            break;
                        }
                    case HomeItemType.FlashCard:
                        {
                            var result = await _LinkFlashCardToNoteEvent(item.HomeItemId, noteEvent.Id);
                            bAllLinked &= result;
                            break;
                        }
                    case HomeItemType.NoteFolder:
                        {
                            var result = await _LinkNoteFolderToNoteEvent(item.HomeItemId, noteEvent.Id);
                            bAllLinked &= result;
                            break;
                        }
                    case HomeItemType.CardFolder:
                        {
                            var result = await _LinkCardFolderToNoteEvent(item.HomeItemId, noteEvent.Id);
                            bAllLinked &= result;
                            break;
                        }
                    case HomeItemType.FlashCardFolder:
                        {
                            var result = await _LinkFlashCardFolderToNoteEvent(item.HomeItemId, noteEvent.Id);
                            bAllLinked &= result;
                            break;
                        }
                    // Items of other types are skipped and do not change the result.
                    default: break;
                }
            }

            return bAllLinked;
        }

        /// <summary>
        /// Gathers one month of events from up to four sources: external mobile calendar events,
        /// appointments, optional reminders and note events. It returns them in one sequence
        /// ordered by start date. Any exception gives null.
        /// </summary>
        public async Task<IEnumerable<CalendarEventDTO>> ReloadOfOrderedCalendarEventsForAMonth(int year, int month, bool reminders, CancellationToken token = default)
        {
            try
            {
                // The platform handler is resolved up front; it is only used when a mobile
                // calendar is configured.
                var mobilePlateformHandler = _containerService.Resolve<IMobilePlatformHandler>();

                // start and end date
                DateTimeOffset startDate = new DateTimeOffset(year, month, 1, 0, 0, 0, TimeSpan.Zero);
                // The range is inclusive and runs from the first day of the month at 00:00 UTC to
                // one second before the first of the next month. For month 12, AddMonths rolls
                // into January of the next year, so the range still ends on the last second of
                // December.
                DateTimeOffset endDate = startDate.AddMonths(1).AddSeconds(-1);

                // get mobile calendar
                string mobileCalendar = await _calendarAggregation.GetMobileCalendarId();

                // listing
                List<CalendarEventDTO> listCalendarEvent = new List<CalendarEventDTO>();

                // With no mobile calendar id, external events are left out and the other sources
                // are still listed.
                if (mobileCalendar != null)
                {
                    // get mobile events
                    var listMobileEvent = await mobilePlateformHandler.ImportExternalEvents(mobileCalendar, startDate, endDate, token);

                    // transform in external events dto
                    List<ExternalEventDTO> listExtenalEvent = new List<ExternalEventDTO>();
                    // Mobile events are copied field by field into ExternalEventDTOs. The
                    // aggregation can then combine them with stored data, including any
                    // NoteEventId already linked.
                    foreach (var item in listMobileEvent)
                    {
                        ExternalEventDTO obj = new ExternalEventDTO()
                        {
                            Title = item.Title,
                            StartDate = item.StartDate,
                            EndDate = item.EndDate,
                            MobileEventId = item.MobileEventId,
                            MobileCalendarId = item.MobileCalendarId,
                            NoteEventId = item.NoteEventId
                        };
                        listExtenalEvent.Add(obj);
                    }

                    // get calendar event
                    listCalendarEvent.AddRange(await _calendarAggregation.ListExternalEvent(listExtenalEvent, startDate, endDate));
                }

                // get appointment
                listCalendarEvent.AddRange(await _calendarAggregation.ListAppointementEvent(startDate, endDate));

                // get reminder
                if (reminders)
                {
                    // Reminders are added only when the caller asks for them and the aggregation
                    // returns at least one.
                    var listReminder = await _calendarAggregation.ListAlertEvent(startDate, endDate);
                    if (listReminder != null && listReminder.Count() > 0)
                    {
                        listCalendarEvent.AddRange(await _calendarAggregation.ListAlertEvent(startDate, endDate));
                    }
                }

                // get noteevent
                listCalendarEvent.AddRange(await _calendarAggregation.ListNoteEvent(startDate, endDate));

                // sort of events
                return listCalendarEvent.OrderBy(p => p.StartDate);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Picks the aggregation lookup that matches the event type. Any other type, or any
        /// exception, gives null.
        /// </summary>
        public async Task<CalendarEventDTO> GetCalendarEvent(string calendarEventId, CalendarType type)
        {
            try
            {
                // The type is also passed to the aggregation call, so the same id can be looked up
                // as an external event, appointment or note event.
                if (type == CalendarType.EventExternal)
                {
                    return (await _calendarAggregation.GetExternalEvent(calendarEventId, type));
                }
                if (type == CalendarType.Appointment)
                {
                    return (await _calendarAggregation.GetAppointmentEvent(calendarEventId, type));
                }
                if (type == CalendarType.NoteEvent)
                {
                    return (await _calendarAggregation.GetNoteEvent(calendarEventId, type));
                }

            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Saves the event through the aggregation method for its type, then syncs the mobile
        /// notification. It adds one when IsNotified turns on and removes it when IsNotified turns
        /// off. When notification stays on and the start date or alert delay changed, it removes
        /// the old one and adds it again. Returns the save result, or false on any exception.
        /// </summary>
        public async Task<bool> UpdateCalendarEvent(CalendarEventDTO calendarEvent)
        {
            try
            {
                bool bDone = false;

                // update calendar event
                if (calendarEvent.Type == CalendarType.EventExternal)
                {
                    // The stored version is read before saving, so the old IsNotified, start date
                    // and alert delay can be compared with the new ones.
                    var oldCalendarEvent = await _calendarAggregation.GetExternalEvent(calendarEvent.Id, calendarEvent.Type);
                    bDone = await _calendarAggregation.UpdateMobileExternalEvent(calendarEvent);

                    if (bDone)
                    {
                        // A change to either the start date or the alert delay means the reminder
                        // time changed. For example, an alert delay moved from 10 to 15 minutes on
                        // an event that stays notified leads to a remove followed by a fresh add.
                        bool bDateChanged = ((oldCalendarEvent.StartDate != calendarEvent.StartDate) || (oldCalendarEvent.AlertDelayMinutes != calendarEvent.AlertDelayMinutes));

                        // add a notification
                        if ((!oldCalendarEvent.IsNotified && calendarEvent.IsNotified))
                        {
                            await _AddMobileLocalNotification(calendarEvent);
                        }

                        // remove the notification
                        if (oldCalendarEvent.IsNotified && !calendarEvent.IsNotified)
                        {
                            // Notifications are keyed by the event id, the same id
                            // _AddMobileLocalNotification passes when scheduling.
                            await _containerService.Resolve<IMobilePlatformHandler>().RemoveNotification(calendarEvent.Id);
                        }

                        if ((oldCalendarEvent.IsNotified && calendarEvent.IsNotified) && bDateChanged)
                        {
                            // delete previous notification
                            await _containerService.Resolve<IMobilePlatformHandler>().RemoveNotification(calendarEvent.Id);

                            // add a notification
                            await _AddMobileLocalNotification(calendarEvent);
                        }
                    }
                }
                if (calendarEvent.Type == CalendarType.Appointment)
                {
                    // Appointments follow the same notification transitions as external events,
                    // after UpdateAppointmentEvent reports success.
                    var oldCalendarEvent = await _calendarAggregation.GetAppointmentEvent(calendarEvent.Id, calendarEvent.Type);
                    bDone = await _calendarAggregation.UpdateAppointmentEvent(calendarEvent);

                    if (bDone)
                    {
                        bool bDateChanged = ((oldCalendarEvent.StartDate != calendarEvent.StartDate) || (oldCalendarEvent.AlertDelayMinutes != calendarEvent.AlertDelayMinutes));

                        // add a notification
                        if ((!oldCalendarEvent.IsNotified && calendarEvent.IsNotified))
                        {
                            await _AddMobileLocalNotification(calendarEvent);
                        }

                        // remove the notification
                        if (oldCalendarEvent.IsNotified && !calendarEvent.IsNotified)
                        {
                            await _containerService.Resolve<IMobilePlatformHandler>().RemoveNotification(calendarEvent.Id);
                        }

                        if ((oldCalendarEvent.IsNotified && calendarEvent.IsNotified) && bDateChanged)
                        {
                            // delete previous notification
                            await _containerService.Resolve<IMobilePlatformHandler>().RemoveNotification(calendarEvent.Id);
                            // add a notification
                            await _AddMobileLocalNotification(calendarEvent);
                        }
                    }
                }
                if (calendarEvent.Type == CalendarType.NoteEvent)
                {
                    // For note events, the notification steps below do not depend on bDone. They
                    // compare the loaded version with the incoming one either way.
                    var oldCalendarEvent = await _calendarAggregation.GetNoteEvent(calendarEvent.Id, calendarEvent.Type);
                    bDone = await _calendarAggregation.UpdateNoteEvent(calendarEvent);

                    // Same rescheduling rule: a changed start date or alert delay, with
                    // notification on both before and after, triggers a remove and re-add.
                    bool bDateChanged = ((oldCalendarEvent.StartDate != calendarEvent.StartDate) || (oldCalendarEvent.AlertDelayMinutes != calendarEvent.AlertDelayMinutes));

                    // add a notification
                    if ((!oldCalendarEvent.IsNotified && calendarEvent.IsNotified))
                    {
                        await _AddMobileLocalNotification(calendarEvent);
                    }

                    // remove the notification
                    if (oldCalendarEvent.IsNotified && !calendarEvent.IsNotified)
                    {
                        await _containerService.Resolve<IMobilePlatformHandler>().RemoveNotification(calendarEvent.Id);
                    }

                    if ((oldCalendarEvent.IsNotified && calendarEvent.IsNotified) && bDateChanged)
                    {
                        // delete previous notification
                        await _containerService.Resolve<IMobilePlatformHandler>().RemoveNotification(calendarEvent.Id);
                        // add a notification
                        await _AddMobileLocalNotification(calendarEvent);
                    }
                }

                // If the type matches none of the three branches, bDone stays false and nothing is
                // saved.
                return bDone;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Creates a note event from the given DTO and reloads it as a CalendarEventDTO by its new
        /// id. A reminder is scheduled when the stored event is marked notified. Any other event
        /// type, and any exception, gives null.
        /// </summary>
        public async Task<CalendarEventDTO> CreateCalendarEventOfTypeNoteEvent(CalendarEventDTO calendarEvent)
        {
            try
            {
                // verify good type
                if (calendarEvent.Type != CalendarType.NoteEvent)
                {
                    return null;
                }

                // create calendar event
                var noteEvent = await _calendarAggregation.CreateNoteEvent(calendarEvent);

                // The reload gives the stored form of the event. Its Id, not the caller's, is used
                // as the notification id.
                var newCalendarEvent = await _calendarAggregation.GetNoteEvent(noteEvent.Id, CalendarType.NoteEvent);
                if(newCalendarEvent!=null) { 

                    // add a notification
                    if (newCalendarEvent.IsNotified)
                    {
                        await _AddMobileLocalNotification(newCalendarEvent);
                    }
                }
                // May be null when the reload finds nothing; in that case no notification is
                // added.
                return newCalendarEvent;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Removes a note event and, when removal succeeds, cancels its notification. Other event
        /// types and exceptions give false.
        /// </summary>
        public async Task<bool> RemoveCalendarEventOfTypeNoteEvent(CalendarEventDTO calendarEvent)
        {
            try
            {
                // verify good type
                if (calendarEvent.Type != CalendarType.NoteEvent)
                {
                    return false;
                }

                var loaded = await _calendarAggregation.GetNoteEvent(calendarEvent.Id, calendarEvent.Type);
                // remove calendar event
                bool bDone = await _calendarAggregation.RemoveNoteEvent(calendarEvent);

                if (bDone)
                {
                    // Whether to cancel is decided by the caller's IsNotified value, not the
                    // stored one, so callers should pass the event as it was loaded.
                    if (calendarEvent.IsNotified)
                    {
                        await _containerService.Resolve<IMobilePlatformHandler>().RemoveNotification(calendarEvent.Id);
                    }
                }

                return bDone;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Collects the top-level note folders, flashcard folders and card folders into one list,
        /// in that order. A null result from any listing is skipped, so the others still appear.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListOfLinkableRootHomeItems()
        {
            try
            {
                List<HomeItemDTO> listLinkableRoot = new List<HomeItemDTO>();
                // A new HomeItemAggregation is built from the container on each call, rather than
                // kept as a field.
                HomeItemAggregation aggregation = new HomeItemAggregation(_containerService);

                // notefolder
                var listParentNF = aggregation.ListParentNoteFolder();
                if (listParentNF != null)
                {
                    listLinkableRoot.AddRange(listParentNF);
                }

                // flashcardfolder
                var listParentFC = aggregation.ListParentFlashCardFolder();
                if (listParentFC != null)
                {
                    listLinkableRoot.AddRange(listParentFC);
                }

                // cardfolder
                var listParentC = aggregation.ListParentCardFolder();
                if (listParentC != null)
                {
                    listLinkableRoot.AddRange(listParentC);
                }

                // All the work above is synchronous; Task.FromResult only wraps the finished list.
                return await Task.FromResult(listLinkableRoot);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Returns exactly three counts, in this order: notes, cards, flashcards. Folder types are
        /// not counted. Any exception gives null.
        /// </summary>
        public async Task<IEnumerable<HomeItemCountDTO>> ListOfLinkableHomeItemCountPerCategory()
        {
            try
            {
                List<HomeItemCountDTO> listLinkableCount = new List<HomeItemCountDTO>();

                // note
                int countNote = _containerService.Resolve<INoteService>().AllCount();
                HomeItemCountDTO objNote = new HomeItemCountDTO() {
                    HomeTypeDef = HomeItemType.Note,
                    Count = countNote
                };
                listLinkableCount.Add(objNote);

                // card
                int countCard = _containerService.Resolve<ICardService>().AllCount();
                HomeItemCountDTO objCard = new HomeItemCountDTO()
                {
                    HomeTypeDef = HomeItemType.Card,
                    Count = countCard
                };
                listLinkableCount.Add(objCard);

                // flashcard
                int countFC = _containerService.Resolve<IFlashCardService>().AllCount();
                HomeItemCountDTO objFC = new HomeItemCountDTO()
                {
                    HomeTypeDef = HomeItemType.FlashCard,
                    Count = countFC
                };
                listLinkableCount.Add(objFC);

                // The list is already complete here; Task.FromResult only wraps it.
                return await Task.FromResult(listLinkableCount);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Lists every item attached to the event's note event: notes, cards, flashcards, then
        /// note, card and flashcard folders. Null is returned, not an empty list, when the event
        /// has no note event or when an exception occurs.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> ListOfHomeItemsForAnEvent(string calendarEventId, CalendarType type)
        {
            List<HomeItemDTO> listAllHomeItems = new List<HomeItemDTO>();
            try
            {
                CalendarEventDTO calendarEvent = null;
                // An empty or null id leaves calendarEvent null, and that null is passed to
                // GetNoteEvent as it is.
                if (!string.IsNullOrEmpty(calendarEventId))
                {
                    // Only Id and Type are set, which is enough for the aggregation to find the
                    // note event.
                    calendarEvent = new CalendarEventDTO() { Id = calendarEventId, Type = type };
                }
                // A missing note event means nothing has ever been linked to this event, and the
                // method falls through to null.
                sync_shared.Domain.Models.NoteEvent noteEvent = await _calendarAggregation.GetNoteEvent(calendarEvent);
                if (noteEvent != null)
                {
                    // notes
                    var listNote = _ListHomeItemWithNoteEvent(HomeItemType.Note, noteEvent.Id);
                    // A type whose listing failed is skipped, so the other types still appear in
                    // the result.
                    if (listNote != null)
                    {
                        listAllHomeItems.AddRange(listNote);
                    }

                    // cards
                    var listCard = _ListHomeItemWithNoteEvent(HomeItemType.Card, noteEvent.Id);
                    if (listCard != null)
                    {
                        listAllHomeItems.AddRange(listCard);
                    }

                    // flashcards
                    var listFlashCard = _ListHomeItemWithNoteEvent(HomeItemType.FlashCard, noteEvent.Id);
                    if (listFlashCard != null)
                    {
                        listAllHomeItems.AddRange(listFlashCard);
                    }

                    // notefolder
                    var listNF = _ListHomeItemWithNoteEvent(HomeItemType.NoteFolder, noteEvent.Id);
                    if (listNF != null)
                    {
                        listAllHomeItems.AddRange(listNF);
                    }

                    // cardfolder
                    var listCF = _ListHomeItemWithNoteEvent(HomeItemType.CardFolder, noteEvent.Id);
                    if (listCF != null)
                    {
                        listAllHomeItems.AddRange(listCF);
                    }

                    // flashcardfolder
                    var listFCF = _ListHomeItemWithNoteEvent(HomeItemType.FlashCardFolder, noteEvent.Id);
                    if (listFCF != null)
                    {
                        listAllHomeItems.AddRange(listFCF);
                    }

                    // Everything here is synchronous; Task.FromResult only wraps the combined
                    // list.
                    return await Task.FromResult(listAllHomeItems);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
