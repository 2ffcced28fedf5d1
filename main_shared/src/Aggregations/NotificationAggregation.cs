/*
 * Builds the notification lists for a home screen: news items, contacts and documents shared with
 * the user, and folders, agendas and memos with recent content. Every public method resolves the
 * services it needs from the injected DryIoc container on each call and shares no other state.
 * Each method turns a time window into a UTC cutoff, lists candidate records from a service, keeps
 * those that pass a per-record check, and copies selected fields into a new DTO list.
 * Shared-document entries also get a display type from _Mapper and a color parsed by
 * _ExtractColorValueFromJsonItem from the document's stored JSON.
 */
using DryIoc;
using main_shared.Domain.Models;
using main_shared.Domain.Models.Sharing;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Notification;
using Newtonsoft.Json;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace main_shared.Aggregations
{
    /// <summary>
    /// The class keeps only the container, so it holds no data between calls and each result is
    /// built fresh from the services.
    /// </summary>
    public class NotificationAggregation : INotificationAggregation
    {
        /// <summary>
        /// The only instance field; services are resolved from it inside each method rather than
        /// injected one by one.
        /// </summary>
        private readonly IContainer _containerService;
        public NotificationAggregation(IContainer containerService)
        {
            _containerService = containerService;
        }

        /// <summary>
        /// Maps a sharing table type to the matching home item type. Note, Card, FlashCard and
        /// FlashCardFolder map one-to-one, and any other value becomes HomeItemType.Empty rather
        /// than throwing.
        /// </summary>
        private HomeItemType _Mapper(TableTypeDef type)
        {
            switch (type)
            {
                case TableTypeDef.Note: return HomeItemType.Note;
                case TableTypeDef.Card: return HomeItemType.Card;
                case TableTypeDef.FlashCard: return HomeItemType.FlashCard;
                case TableTypeDef.FlashCardFolder: return HomeItemType.FlashCardFolder;
                default: return HomeItemType.Empty;
            }
        }
        /// <summary>
        /// Reads ColorValue from a shared document's JSON by deserializing into the model class for
        /// its table type. Before parsing, each branch drops the first and last character of the
        /// string, so a 10-character input parses characters 1 through 8. A string shorter than two
        /// characters makes Substring throw ArgumentOutOfRangeException, and a null string throws.
        /// A null model, or a table type with no case, gives null.
        /// </summary>
        private int? _ExtractColorValueFromJsonItem(string jsonitem, TableTypeDef type)
        {
            switch (type)
            {
                case TableTypeDef.Note:
                    // The inner JSON is expected to hold a JsonSharingNote; the same stripping and
                    // parsing pattern repeats in the three cases below with their own model types.
                    var note = JsonConvert.DeserializeObject<JsonSharingNote>(jsonitem.Substring(1, jsonitem.Length - 2));
                    if (note != null) return note.ColorValue; break;

                case TableTypeDef.Card:
                    var card = JsonConvert.DeserializeObject<JsonSharingCard>(jsonitem.Substring(1, jsonitem.Length - 2));
                    if (card != null) return card.ColorValue; break;

                case TableTypeDef.FlashCard:
                    var flashcard = JsonConvert.DeserializeObject<JsonSharingFlashCard>(jsonitem.Substring(1, jsonitem.Length - 2));
                    if (flashcard != null) return flashcard.ColorValue; break;

                case TableTypeDef.FlashCardFolder:
                    var flashcardfolder = JsonConvert.DeserializeObject<JsonSharingFlashCardFolder>(jsonitem.Substring(1, jsonitem.Length - 2));
                    if (flashcardfolder != null) return flashcardfolder.ColorValue; break;
            }
            return null;
        }
        /// <summary>
        /// Get News Notifications
        /// </summary>
        public IEnumerable<NewsNotificationDTO> GetNewsNotifications(int range)
        {
            // The clock is read once so every item is compared against the same instant.
            var now = DateTimeOffset.UtcNow;
            var globalNotificationService = _containerService.Resolve<IGlobalNotificationService>();

            // At most the listed page is fetched first and filtered afterwards, so the result can
            // hold fewer than range items when some have already expired.
            var listGlobalNotification = globalNotificationService.ListOrderedByExpirationDate(0, range, false);
            List<NewsNotificationDTO> listNews = new List<NewsNotificationDTO>();

            foreach (var item in listGlobalNotification)
            {
                // The comparison is strictly greater, so an item whose expiration equals now is
                // dropped. Each element is cast with as, so an element of another type would throw
                // NullReferenceException here.
                if ((item as GlobalNotificationDTO).ExpirationDate > now)
                {
                    var newNotification = new NewsNotificationDTO()
                    {
                        GlobalnotificationId = (item as GlobalNotificationDTO).Id,
                        Title = (item as GlobalNotificationDTO).Title,
                        Sentence = (item as GlobalNotificationDTO).Sentence,
                        Locale = (item as GlobalNotificationDTO).Locale,
                        ArticleDate = (item as GlobalNotificationDTO).ArticleDate,
                        LinkUrl = (item as GlobalNotificationDTO).LinkUrl,
                        BlobThumbnailId = (item as GlobalNotificationDTO).BlobThumbnailId
                    };
                    listNews.Add(newNotification);
                }
            }
            // Returned in the order the service listed them, since the loop only filters and
            // copies.
            return listNews;
        }

        /// <summary>
        /// Get Sharing Contact Notification
        /// </summary>
        public async Task<IEnumerable<SharingContactNotificationDTO>> GetSharingContactNotifications(int periodIndays)
        {
            List<SharingContactNotificationDTO> listContact = new List<SharingContactNotificationDTO>();
            var notificationService = _containerService.Resolve<INotificationService>();
            var contactService = _containerService.Resolve<IContactService>();

            // The cutoff runs periodIndays whole days back from now in UTC; for example, 7 gives
            // the instant seven days before the call.
            var date = DateTimeOffset.UtcNow.AddDays(-periodIndays);
            var listNotifSharingContact = notificationService.ListOrderedAfterADate(date, true);
            foreach (var item in listNotifSharingContact)
            {
                // Contacts are looked up one at a time and awaited in sequence, so the run time
                // grows with the number of notifications.
                var contact = await contactService.GetByIdAsync((item as NotificationDTO).ContactId, false);
                // Notifications whose contact lookup returns null are skipped. The name shown
                // comes from the notification's PseudoName, not from the contact just loaded.
                if (contact != null)
                {
                    var newContact = new SharingContactNotificationDTO()
                    {
                        ContactId = (item as NotificationDTO).ContactId,
                        ContactName = (item as NotificationDTO).PseudoName,
                        CreatedDate = (item as NotificationDTO).CreationDate
                    };
                    listContact.Add(newContact);
                }

            }
            return listContact;
        }

        /// <summary>
        /// Get Sharing Document Notification
        /// </summary>
        public async Task<IEnumerable<SharingDocumentNotificationDTO>> GetSharingDocumentNotifications(int periodIndays)
        {
            List<SharingDocumentNotificationDTO> listDocument = new List<SharingDocumentNotificationDTO>();
            var contactService = _containerService.Resolve<IContactService>();
            var sharingDocumentService = _containerService.Resolve<ISharingDocumentService>();
            var notificationService = _containerService.Resolve<INotificationService>();

            var date = DateTimeOffset.UtcNow.AddDays(-periodIndays);
            var listNotifSharingDocument = notificationService.ListOrderedAfterADate(date, false, true);
            foreach (var item in listNotifSharingDocument)
            {
                // The contact only supplies a display name here; a missing contact does not drop
                // the notification.
                var contact = await contactService.GetByIdAsync((item as NotificationDTO).ContactId, false);

                string ContactName = "";

                if (contact != null)
                {
                    ContactName = contact.PseudoName;
                }

                // The shared document is required: when this lookup returns null, the notification
                // is left out entirely.
                var sharingDocument = await sharingDocumentService.GetByIdAsync(item.SharingDocumentId);

                int? ColorValue = null;
                if (sharingDocument != null)
                {
                    // A JSON string that cannot be parsed into the model for its table type will
                    // throw out of the whole method, not just skip this item.
                    ColorValue = _ExtractColorValueFromJsonItem(sharingDocument.JsonItem, item.TableType);

                    var newDocument = new SharingDocumentNotificationDTO()
                    {
                        ContactId = (item as NotificationDTO).ContactId,
                        ContactName = ContactName,
                        ItemTypeDef = _Mapper((item as NotificationDTO).TableType),
                        ColorValue = ColorValue,
                        SharingDate = (item as NotificationDTO).CreationDate,
                        SharingDocumentId = sharingDocument.Id
                    };
                    listDocument.Add(newDocument);
                }


            }
            return listDocument;
        }

        /// <summary>
        /// Get Scan Note Folder Notifications
        /// </summary>
        public IEnumerable<ScanNotificationDTO> GetScanNoteFolderNotifications(int periodInHours, bool searchUnfiled, out bool unfiledFound)
        {
            List<ScanNotificationDTO> listNotification = new List<ScanNotificationDTO>();
            // The scan methods use an hour-based cutoff; for example, periodInHours 24 looks back
            // one day from now in UTC.
            var date = DateTimeOffset.UtcNow.AddHours(-periodInHours);

            var noteService = _containerService.Resolve<INoteService>();
            var noteFolderService = _containerService.Resolve<INoteFolderService>();

            var listOrElse = noteFolderService.ListNotOrderedAfterAnUpdatedDate(date, false);

            foreach (var item in listOrElse)
            {

                // Blocks on .Result until the lookup for a note created since the cutoff in this
                // folder finishes. A folder is reported only when such a note exists.
                if (noteService.GetAnyLastCreatedAsync(date, (item as NoteFolderDTO).Id).Result != null)
                {
                    var newItem = new ScanNotificationDTO()
                    {
                        ColorValue = (item as NoteFolderDTO).ColorValue,
                        FolderTitle = (item as NoteFolderDTO).Title,
                        CreatedDate = (item as NoteFolderDTO).LastUpdatedDate,
                        HomeItemId = (item as NoteFolderDTO).Id,
                        ItemTypeDef = HomeItemType.NoteFolder
                    };
                    listNotification.Add(newItem);
                }

            }
            // Set before the branch so the out parameter is always assigned, and it stays false
            // when searchUnfiled is false or no note is found.
            unfiledFound = false;
            if (searchUnfiled)
            {
                // Called without a folder id, which is what this method uses to check for recent
                // unfiled notes. A hit adds one synthetic UNFILED entry, not one entry per note.
                var note = noteService.GetAnyLastCreatedAsync(date).Result;
                if (note != null)
                {
                    var newItem = new ScanNotificationDTO()
                    {
                        ColorValue = note.ColorValue,
                        FolderTitle = "UNFILED",
                        CreatedDate = note.LastUpdatedDate,
                        HomeItemId = "UnfilledRootFolder",
                        ItemTypeDef = HomeItemType.UnfiledFolder,
                        ScanItemTypeDef = HomeItemType.Note
                    };
                    listNotification.Add(newItem);
                    unfiledFound = true;
                }
            }
            return listNotification;
        }

        /// <summary>
        /// Get Scan Card Folder Notifications
        /// </summary>
        public IEnumerable<ScanNotificationDTO> GetScanCardFolderNotifications(int periodInHours, bool searchUnfiled, out bool unfiledFound)
        {
            List<ScanNotificationDTO> listNotification = new List<ScanNotificationDTO>();
            var date = DateTimeOffset.UtcNow.AddHours(-periodInHours);

            var cardService = _containerService.Resolve<ICardService>();
            var cardFolderService = _containerService.Resolve<ICardFolderService>();

            var listOrElse = cardFolderService.ListNotOrderedAfterAnUpdatedDate(date, false);

            foreach (var item in listOrElse)
            {
                // A card folder is added when this lookup, given the cutoff and the folder id,
                // returns a non-null value.
                if (cardService.GetAnyLastCreatedAsync(date, (item as CardFolderDTO).Id) != null)
                {
                    var newItem = new ScanNotificationDTO()
                    {
                        ColorValue = (item as CardFolderDTO).ColorValue,
                        FolderTitle = (item as CardFolderDTO).Title,
                        CreatedDate = (item as CardFolderDTO).LastUpdatedDate,
                        HomeItemId = (item as CardFolderDTO).Id,
                        ItemTypeDef = HomeItemType.CardFolder
                    };
                    listNotification.Add(newItem);
                }

            }

            unfiledFound = false;
            if (searchUnfiled)
            {
                // The lookup without a folder id drives the single UNFILED entry for cards,
                // mirroring the note version.
                var card = cardService.GetAnyLastCreatedAsync(date);
                if (card != null)
                {
                    var newItem = new ScanNotificationDTO()
                    {
                        ColorValue = card.ColorValue,
                        FolderTitle = "UNFILED",
                        CreatedDate = card.LastUpdatedDate,
                        HomeItemId = "UnfilledRootFolder",
                        ItemTypeDef = HomeItemType.UnfiledFolder,
                        ScanItemTypeDef = HomeItemType.Card
                    };
                    listNotification.Add(newItem);
                    unfiledFound = true;
                }
            }

            return listNotification;
        }

        /// <summary>
        /// Get Scan FlashCard Folder Notifications
        /// </summary> 
        public IEnumerable<ScanNotificationDTO> GetScanFlashCardFolderNotifications(int periodInHours, bool searchUnfiled, out bool unfiledFound)
        {
            List<ScanNotificationDTO> listNotification = new List<ScanNotificationDTO>();
            var date = DateTimeOffset.UtcNow.AddHours(-periodInHours);

            var flashCardService = _containerService.Resolve<IFlashCardService>();
            var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

            var listOrElse = flashCardFolderService.ListNotOrderedAfterAnUpdatedDate(date, false);

            foreach (var item in listOrElse)
            {
                // The flash card version follows the same folder check, filling its DTO from the
                // flash card folder record.
                if (flashCardService.GetAnyLastCreatedAsync(date, (item as FlashCardFolderDTO).Id) != null)
                {
                    var newItem = new ScanNotificationDTO()
                    {
                        ColorValue = (item as FlashCardFolderDTO).ColorValue,
                        FolderTitle = (item as FlashCardFolderDTO).Title,
                        CreatedDate = (item as FlashCardFolderDTO).LastUpdatedDate,
                        HomeItemId = ((item as FlashCardFolderDTO).ParentFolderId == null) ? (item as FlashCardFolderDTO).Id : (item as FlashCardFolderDTO).ParentFolderId,
                        ItemTypeDef = HomeItemType.FlashCardFolder
                    };
                    listNotification.Add(newItem);
                }

            }
            unfiledFound = false;
            if (searchUnfiled)
            {
                // A non-null result adds the UNFILED flash card entry and sets unfiledFound.
                var flashCard = flashCardService.GetAnyLastCreatedAsync(date);
                if (flashCard != null)
                {
                    var newItem = new ScanNotificationDTO()
                    {
                        ColorValue = flashCard.ColorValue,
                        FolderTitle = "UNFILED",
                        CreatedDate = flashCard.LastUpdatedDate,
                        HomeItemId = "UnfilledRootFolder",
                        ItemTypeDef = HomeItemType.UnfiledFolder,
                        ScanItemTypeDef = HomeItemType.FlashCard
                    };
                    listNotification.Add(newItem);
                    unfiledFound = true;
                }
            }

            return listNotification;
        }

        /// <summary>
        /// Get Scan Agenda Notifications
        /// </summary>
        public IEnumerable<ScanNotificationDTO> GetScanAgendaNotifications(int periodInHours)
        {
            List<ScanNotificationDTO> listNotification = new List<ScanNotificationDTO>();
            var date = DateTimeOffset.UtcNow.AddHours(-periodInHours);

            var calendarPageService = _containerService.Resolve<ICalendarPageService>();
            var agendaService = _containerService.Resolve<IAgendaService>();

            // Unlike the folder scans, agendas take no search-unfiled option and produce no
            // synthetic entry.
            var listAgenda = agendaService.ListNotOrderedAfterAnUpdatedDate(date);
            foreach (var item in listAgenda)
            {
                // Agendas are checked against calendar pages created since the cutoff. The meaning
                // of the extra false argument is defined by the calendar page service.
                if (calendarPageService.GetAnyLastCreatedAsync(date, (item as AgendaDTO).Id, false) != null)
                {
                    var newItem = new ScanNotificationDTO()
                    {
                        ColorValue = null,
                        FolderTitle = (item as AgendaDTO).Title,
                        CreatedDate = (item as AgendaDTO).LastUpdatedDate,
                        HomeItemId = (item as AgendaDTO).Id,
                        ItemTypeDef = HomeItemType.Agenda
                    };
                    listNotification.Add(newItem);
                }

            }

            return listNotification;
        }

        /// <summary>
        /// Get Scan Memo Folder Notifications
        /// </summary>
        public IEnumerable<ScanNotificationDTO> GetScanMemoFolderNotifications(int periodInHours)
        {
            List<ScanNotificationDTO> listNotification = new List<ScanNotificationDTO>();
            var date = DateTimeOffset.UtcNow.AddHours(-periodInHours);

            var memoPageService = _containerService.Resolve<IMemoPageService>();

            // Memos have no folders to walk, so a single lookup since the cutoff decides
            // everything.
            var memoPage = memoPageService.GetAnyLastCreatedAsync(date);

            // The result holds at most one entry, the MEMO root, whose date is the last update
            // time of the memo page that was returned.
            if (memoPage != null)
            {
                var newMemoFolder = new ScanNotificationDTO()
                {
                    ColorValue = null,
                    FolderTitle = "MEMO",
                    CreatedDate = (memoPage as MemoPageDTO).LastUpdatedDate,
                    HomeItemId = "MemoRootFolder",
                    ItemTypeDef = HomeItemType.MemoFolder
                };

                listNotification.Add(newMemoFolder);
            }
            // Returns an empty list, not null, when no memo page was found.
            return listNotification;


        }
    }
}
