/*
 * Builds the notification lists for a home or notification screen: news, reminders, sharing of
 * contacts and documents, and scan notifications. News, sharing and scan lists come from a
 * NotificationAggregation built over the same DryIoc container. Reminders come from alerts, and
 * each alert is joined to the page or folder it belongs to, so it can carry that item's id, colour
 * and position. Page services are resolved from the container on each call rather than held in
 * fields.
 */
using main_shared.Aggregations;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO.Notification;
using DryIoc;
using Newtonsoft.Json;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using main_shared.ModelsDTO.Attributes;
using sync_shared.Services;

namespace main_shared.Services
{
    public class SharedNotificationCenterService : Domain.Services.ISharedNotificationCenterService
    {
        private readonly IContainer _containerService;
        private readonly INotificationAggregation _notificationAggregation;
        public SharedNotificationCenterService(IContainer containerService)
        {
            _containerService = containerService;
            // The aggregation is built directly from the container rather than resolved, so each
            // service instance has its own aggregation.
            _notificationAggregation = new NotificationAggregation(containerService);
        }
       
        /// <summary>
        /// Maps an alert to the item it is attached to, as (item id, colour, item type, page
        /// number). A null id means the item is missing or deleted, and callers use it as the skip
        /// signal. The type is still set in that case; an unknown page type gives
        /// HomeItemType.Empty.
        /// </summary>
        private async Task<(string,int?,HomeItemType,int)> _FoundItemAndColor(PageTypeDef type, string alertId)
        {
            switch (type)
            {
                case PageTypeDef.NotePage:
                    var notepageService = (_containerService.Resolve<INotePageService>());
                    var notepage = notepageService.GetByAlertIdAsync(alertId);
                    // A soft-deleted page is treated like a missing one, so reminders on deleted
                    // pages disappear.
                    if (notepage == null) return (null,null,HomeItemType.NotePage,0);
                    if (notepage.DeletedDate != null)
                        return (null, null, HomeItemType.NotePage, 0);

                    var noteService = (_containerService.Resolve<INoteService>());
                    // The colour comes from the parent note, not the page; a missing note gives a
                    // null colour but the page is still returned.
                    Note note =await noteService.GetByIdAsync(notepage.NoteId);
                    return (notepage.Id,note?.ColorValue, HomeItemType.NotePage,notepage.SortOrder);

                case PageTypeDef.CardPage:

                    var cardpageService = (_containerService.Resolve<ICardPageService>());
                    var cardpage = cardpageService.GetByAlertIdAsync(alertId);
                    if (cardpage == null) return (null, null, HomeItemType.CardPage,0);
                    if (cardpage.DeletedDate != null)
                        return (null, null, HomeItemType.CardPage, 0);

                    var cardService = (_containerService.Resolve<ICardService>());
                    Card card = await cardService.GetByIdAsync(cardpage.CardId);
                    return (cardpage.Id, card?.ColorValue, HomeItemType.CardPage, cardpage.SortOrder);

                case PageTypeDef.CalendarPage:

                    var calendarPageService = (_containerService.Resolve<ICalendarPageService>());
                    var calendarpage =calendarPageService.GetByAlertIdAsync(alertId);

                    if (calendarpage == null) return (null, null, HomeItemType.CalendarPage,0);
                    if (calendarpage.DeletedDate != null)
                        return (null, null, HomeItemType.CalendarPage,0);

                    // For calendar pages the fourth value is the day of the month of
                    // StartDateRange (for example, 14 for a range starting on the 14th), not a
                    // sort order.
                    return (calendarpage.Id, null, HomeItemType.CalendarPage, calendarpage.StartDateRange.Day);

                case PageTypeDef.MemoPage:
                    var memoPageService = (_containerService.Resolve<IMemoPageService>());
                    var memopage = memoPageService.GetByAlertIdAsync(alertId);

                    if (memopage == null) return (null, null, HomeItemType.MemoPage, 0);
                    if (memopage.DeletedDate != null)
                        return (null, null, HomeItemType.MemoPage,0);
                    
                    // Memo pages have neither colour nor position, so both default.
                    return (memopage.Id, null, HomeItemType.MemoPage, 0);

                case PageTypeDef.FlashCardFolder:
                    var flashcardFolderService = (_containerService.Resolve<IFlashCardFolderService>());
                    var flash = flashcardFolderService.GetByAlertIdAsync(alertId);

                    if (flash == null) return (null, null, HomeItemType.FlashCardFolder, 0);
                    if (flash.DeletedDate != null)
                        return (null, null, HomeItemType.FlashCardFolder,0);

                    // Flash card folders carry their own colour, and their position is always 0.
                    return (flash.Id, flash.ColorValue, HomeItemType.FlashCardFolder,0);
                default :

                    return (null, null, HomeItemType.Empty,0);

            }
        }
        /// <summary>
        /// Builds reminder DTOs in the order the alert service returns them, awaiting one item
        /// lookup per alert in turn.
        /// </summary>
        private async Task<IEnumerable<ReminderNotificationDTO>> _GetReminderNotifications()
        {
            List<ReminderNotificationDTO> listReminder = new List<ReminderNotificationDTO>();

            var alertService = (_containerService.Resolve<IAlertService>());
            // The cutoff is eight hours before the current local time, so alarms up to eight hours
            // old can still be included.
            var listOfReminder = alertService.ListOrderedNextAlarmDate(DateTimeOffset.Now.AddHours(-8));

            foreach (var alert in listOfReminder)
            {
                (string, int?, HomeItemType,int) res= await _FoundItemAndColor(alert.PageType, alert.Id);

                // Alerts whose item was not found or is deleted are dropped, so the result can be
                // shorter than the alert list.
                if (res.Item1 != null)
                {
                    var notification = new ReminderNotificationDTO
                    {
                        ReminderId = alert.Id,
                        Title = alert.Title,

                        ReminderDate = alert.AlarmDate,
                        
                        HomeItemId = res.Item1,
                        ColorValue = res.Item2,
                        ItemTypeDef = res.Item3,
                        PageNumber = res.Item4,

                    };
                    listReminder.Add(notification);
                }

            }

            return listReminder;

        }
        /// <summary>
        /// Gathers scan notifications from five sources over the last periodInHours hours and
        /// merges them, newest CreatedDate first.
        /// </summary>
        private IEnumerable<ScanNotificationDTO> _GetScanNotifications(int periodInHours)
        {
            List<ScanNotificationDTO> listScanDateTimeOffset = new List<ScanNotificationDTO>();

          bool yetFound = false;
            // The note, card and flash card queries are chained through a flag: only the first
            // receives true, and each later one receives true only if no earlier one reported
            // yetFound.
            var listNoteEntity = _notificationAggregation.GetScanNoteFolderNotifications(periodInHours, true, out yetFound);
            listScanDateTimeOffset.AddRange(listNoteEntity);
          bool notYetFound = !yetFound;
          
            var listCardEntity = _notificationAggregation.GetScanCardFolderNotifications(periodInHours, notYetFound, out yetFound);
            listScanDateTimeOffset.AddRange(listCardEntity);
          // Example: if notes set yetFound to true, notYetFound becomes false, so cards and flash
          // cards both get false whatever cards report; if notes and cards both report false,
          // flash cards get true.
          notYetFound = notYetFound && !yetFound;
          
            var listFlashCardEntity = _notificationAggregation.GetScanFlashCardFolderNotifications(periodInHours, notYetFound, out yetFound);
            listScanDateTimeOffset.AddRange(listFlashCardEntity);
            
            // Agenda and memo queries take no flag and always run the same way.
            var listAgendasEntity = _notificationAggregation.GetScanAgendaNotifications(periodInHours);
            listScanDateTimeOffset.AddRange(listAgendasEntity);


            var listMemoEntity = _notificationAggregation.GetScanMemoFolderNotifications(periodInHours);
            listScanDateTimeOffset.AddRange(listMemoEntity);
            // The sort is a deferred LINQ query over the built list, so it runs again each time
            // the result is enumerated.
            return listScanDateTimeOffset.OrderByDescending(p => p.CreatedDate);
        }
        /// <summary>
        /// Fills every section of the result. News and the two sharing lists are each capped at 15,
        /// and scans cover the last 24 hours. The awaits run one after another, not in parallel.
        /// </summary>
        public async Task<CompleteNotificationDTO> GetCompleteListOfNotification()
        {
            
            CompleteNotificationDTO result = new CompleteNotificationDTO();
            result.listNewsNotification = _notificationAggregation.GetNewsNotifications(15);
            result.listReminderNotification = await _GetReminderNotifications();
            result.listSharingContactNotification = await _notificationAggregation.GetSharingContactNotifications(15);
            result.listSharingDocumentlNotification = await _notificationAggregation.GetSharingDocumentNotifications(15);
            result.listScanNotification = _GetScanNotifications(24);
            
            return result;
        }
        public async Task<CompleteNotificationDTO> GetCompleteListOfNotificationWithoutReminders()
        {

            CompleteNotificationDTO result = new CompleteNotificationDTO();
            result.listNewsNotification = _notificationAggregation.GetNewsNotifications(15);
            // Reminders are set to an empty list rather than left unset, so callers can enumerate
            // this section the same way as in the full variant.
            result.listReminderNotification = new List<ReminderNotificationDTO>();
            result.listSharingContactNotification = await _notificationAggregation.GetSharingContactNotifications(15);
            result.listSharingDocumentlNotification = await _notificationAggregation.GetSharingDocumentNotifications(15);
            result.listScanNotification = _GetScanNotifications(24);

            return result;
        }
        public async Task<IEnumerable<ReminderNotificationDTO>> GetReminderNotifications()
        {
            return await _GetReminderNotifications();

        }

        /// <summary>
        /// Records a click only for a global notification that exists. An unknown id returns false
        /// without calling ClickByIdAsync; otherwise the result of ClickByIdAsync is returned.
        /// </summary>
        public async Task<bool> RegisterAClickOnAGlobalNotification(string globalnotificationId)
        {

            var _globalNotification = (_containerService.Resolve<IGlobalNotificationService>());

            var notifEntity = await _globalNotification.GetByIdAsync(globalnotificationId);
            if (notifEntity != null)
            {
                // The id stored on the loaded entity is passed on, not the caller's string.
                return await _globalNotification.ClickByIdAsync(notifEntity.Id);                
            }

            return false;
        }
        
    }
}
