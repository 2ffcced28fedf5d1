/*
 * Keeps reminders for note pages, card pages, calendar pages, memo pages and flashcard folders in
 * step across three places: a stored Alert record, the item's AlertId link, and a mobile local
 * notification. Each Set method either moves the date of the alert that the item already links to,
 * or creates a new alert, links it and saves the item, and then registers the notification again.
 * Each Delete method deletes the alert, clears the link and removes the notification, while the
 * Get methods read the alarm date back and the GetReminder methods find the item that owns an
 * alert id. The alert service is resolved from the DryIoc container once, the other services on
 * each call, and exceptions inside the public methods come back as false or null.
 */
using System;
using System.Threading.Tasks;
using DryIoc;
using mixpanel_shared.Domain.Services;
using main_shared.ModelsDTO.Attributes;
using main_shared.Domain.Plateform;
using main_shared.Domain.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;
using mobile_handler.Domain.Platform.Handlers;

namespace main_shared.Services
{
    /// <summary>
    /// Holds no reminder data of its own: its only fields are the container and the alert service,
    /// so calls for different items share nothing beyond what those services store.
    /// </summary>
    public class SharedReminderService : ISharedReminderService
    {
        /// <summary>
        /// Resolved once in the constructor and then used by the Set, Get and Delete methods to
        /// read, add, update and delete Alert records.
        /// </summary>
        readonly IAlertService _alertService;
        /// <summary>
        /// Used to resolve the settings, page, item, analytics and mobile handler services at the
        /// moment each method needs them, rather than keeping them in fields.
        /// </summary>
        readonly IContainer _containerService;

        public SharedReminderService(IContainer containerService)
        {
            _containerService = containerService;

            // The alert service has to be registered in the container before this class is built,
            // because it is resolved here and not on first use.
            _alertService = _containerService.Resolve<IAlertService>();
        }

        /// <summary>
        /// Builds a local notification's text and title from settings and the page kind, then
        /// registers it with the mobile handler unless reminder popups are turned off. The alert's
        /// id, alarm date and delay minutes go to the handler unchanged; subtitle is the item's
        /// title or null.
        /// </summary>
        private async Task _AddMobileLocalNotification(Alert alert, PageTypeDef pagetype, string subtitle)
        {
            //ADD MOBILE LOCAL NOTIFICATION
            var settingService = _containerService.Resolve<ISettingsPlatformService>();

            // Title starts empty and takes the $S_Language setting if it exists, but each of the
            // five page kind branches below replaces it, so that value only survives for a page
            // kind that none of them handles.
            string title = "";

            if (await settingService.IsPropertyExitsAsync("$S_Language"))
                title = await settingService.GetPropertyToStringAsync("$S_Language");

            // Each text starts from a built-in English default, and a stored setting replaces it
            // when that setting exists.
            string text = "You have a reminder";

            if (await settingService.IsPropertyExitsAsync("$S_YouHaveAReminder"))
                text = await settingService.GetPropertyToStringAsync("$S_YouHaveAReminder");

            // Calendar pages reset the text to their own default before looking up their own
            // setting, so the general $S_YouHaveAReminder value never reaches them.
            if (pagetype == PageTypeDef.CalendarPage)
            {
                text = "You have a reminder on a diary page";

                if (await settingService.IsPropertyExitsAsync("$S_YouHaveAReminderDiary"))
                    text = await settingService.GetPropertyToStringAsync("$S_YouHaveAReminderDiary");
            }

            // Memo pages follow the same reset-then-override order, with their own default and
            // their own setting key.
            if (pagetype == PageTypeDef.MemoPage)
            {
                text = "You have a reminder on a memo";

                if (await settingService.IsPropertyExitsAsync("$S_YouHaveAReminderMemo"))
                    text = await settingService.GetPropertyToStringAsync("$S_YouHaveAReminderMemo");
            }

            // Stays Unknown only when the page kind matches none of the five branches below.
            MobileNotificationType notificationtype = MobileNotificationType.Unknown;

            // Caps the subtitle at 30 characters. A subtitle of 30 characters or fewer is kept as
            // is, while a 42-character title becomes its first 27 characters plus "...", which is
            // 30 in all. A null subtitle stays null.
            subtitle = (subtitle != null && subtitle.Length > 30) ? subtitle.Substring(0, 27) + "..." : subtitle;

            // Note, card and flashcard folder notifications use the shortened item title as their
            // title, or an empty string when the subtitle is null.
            if (pagetype == PageTypeDef.NotePage)
            {
                title = subtitle ?? "";

                notificationtype = MobileNotificationType.AlertNotePage;
            }

            if (pagetype == PageTypeDef.CardPage)
            {
                title = subtitle ?? "";

                notificationtype = MobileNotificationType.AlertCardPage;
            }

            // Calendar and memo notifications get an empty title, and their page-specific text
            // carries the message.
            if (pagetype == PageTypeDef.CalendarPage)
            {
                title = "";

                notificationtype = MobileNotificationType.AlertCalendarPage;
            }

            if (pagetype == PageTypeDef.MemoPage)
            {
                title = "";

                notificationtype = MobileNotificationType.AlertMemoPage;
            }

            if (pagetype == PageTypeDef.FlashCardFolder)
            {
                title = subtitle ?? "";

                notificationtype = MobileNotificationType.AlertFlashCardFolder;
            }

            // Both flags default to on, and only an existing setting turns them off. The popup
            // flag decides whether any notification is registered at all; the sound flag is only
            // passed to the handler.
            bool bMobileNotification = true;

            bool bSoundNotification = true;

            if (await settingService.IsPropertyExitsAsync("$B_cReminderPopupActive"))
                bMobileNotification = (await settingService.GetPropertyToBoolAsync("$B_cReminderPopupActive")).Value;

            if (await settingService.IsPropertyExitsAsync("$B_SoundAlertsActive"))
                bSoundNotification = (await settingService.GetPropertyToBoolAsync("$B_SoundAlertsActive")).Value;

            if (bMobileNotification)
            {
                var mobilehander = _containerService.Resolve<IMobilePlatformHandler>();
    
                // The cast converts between the two enum types by their underlying numeric values,
                // so members of MobileNotificationType and the handler's
                // MobileLocalNotificationType must keep matching values.
                await mobilehander.AddNotification(text, title, alert.Id, (mobile_handler.Domain.Models.Attributes.MobileLocalNotificationType)notificationtype, 
                    alert.AlarmDate, alert.AlertDelayMinutes, bSoundNotification);
            }
        }

        /// <summary>
        /// Creates a new Alert for an item and returns the result of AddAsync, which callers treat
        /// as the stored alert whose Id they link to the item. It registers no notification itself;
        /// callers do that afterwards.
        /// </summary>
        private async Task<Alert> _AddANewAlert(string title, PageTypeDef pagetype, string blobImage, DateTimeOffset dateTime)
        {
            // Add a new Alert
            var settingService = _containerService.Resolve<ISettingsPlatformService>();

            // The popup setting used for notifications also decides the stored delay. With a
            // stored duration of 15, AlertDelayMinutes is 15 when popups are on and 0 when they
            // are off; with no duration setting it is 0 either way.
            bool alertEnable = true;

            if (await settingService.IsPropertyExitsAsync("$B_cReminderPopupActive"))
                alertEnable = (await settingService.GetPropertyToBoolAsync("$B_cReminderPopupActive")).Value;

            int alertMinutes = 0;

            if (await settingService.IsPropertyExitsAsync("$I_DurationBeforeAlertMinutes"))
                alertMinutes = (await settingService.GetPropertyToIntAsync("$I_DurationBeforeAlertMinutes")).Value;

            var alert = new Alert
            {
                Title = title,
                PageType = pagetype,
                AlarmDate = dateTime,
                AlertDelayMinutes = alertEnable ? alertMinutes : 0,
                BlobImageId = blobImage,
            };

            alert = await _alertService.AddAsync(alert);

            return alert;
        }

        /// <summary>
        /// Removes the local notification registered under the alert's id. The Set methods call it
        /// before adding a new one, so that the notification for the old date is cleared before one
        /// for the new date is added under the same id.
        /// </summary>
        private async Task _RemoveMobileLocalNotification(Alert alert)
        {
            // Remove the mobile local notification
            var mobilehandler = _containerService.Resolve<IMobilePlatformHandler>();

            await mobilehandler.RemoveNotification(alert.Id);
        }
        
        /// <summary>
        /// Sets a note page's reminder to the given time by updating the alert the page already
        /// links to, or by creating, linking and scheduling a new one. Returns true when an alert
        /// was updated or added, and false when the page is not found or an exception occurs.
        /// </summary>
        public async Task<bool> SetNotePageReminder(string notepageId, DateTime dateTime)
        {
            // SpecifyKind relabels the value as local without shifting the clock time, whatever
            // Kind the caller passed. The cast then attaches the local UTC offset for that date,
            // so 09:00 on a device at UTC+2 becomes 09:00 +02:00.
            DateTimeOffset dateTimeUtc = (DateTimeOffset)DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            // Try to add a new alert on notepage
            bool bAddOrUpdated = false;

            try
            {
                var notepageservice = _containerService.Resolve<INotePageService>();

                var notepage = await notepageservice.GetByIdAsync(notepageId);

                if (notepage != null)
                {
                    // When this lookup returns null, the create branch below runs; otherwise only
                    // the date of the existing alert changes and its link stays as it is.
                    var alert = await _alertService.GetByIdAsync(notepage.AlertId);

                    if (alert != null)
                    {
                        alert.AlarmDate = dateTimeUtc;

                        await _alertService.UpdateAsync(alert.Id, alert);

                        // Set before the notification steps, but an exception in those steps still
                        // ends in the catch and returns false, even though the alert has already
                        // been saved.
                        bAddOrUpdated = true;

                        // Remove/Add mobile local notification
                        await _RemoveMobileLocalNotification(alert);

                        var noteservice = _containerService.Resolve<INoteService>();

                        var note = await noteservice.GetByIdAsync(notepage.NoteId);

                        // The subtitle falls back to the word Note when the page's note is not
                        // found.
                        string subtitle = note != null ? note.Title : "Note";

                        await _AddMobileLocalNotification(alert, PageTypeDef.NotePage, subtitle);
                    }
                    else
                    {
                        var analyticsService = _containerService.Resolve<IAnalyticService>();
         
                        var noteservice = _containerService.Resolve<INoteService>();

                        var note = await noteservice.GetByIdAsync(notepage.NoteId);

                        // The alert title is null here when the note is missing, unlike the
                        // notification subtitle, which falls back to Note.
                        alert = await _AddANewAlert(note?.Title, PageTypeDef.NotePage, notepage.BlobImageId, dateTimeUtc);

                        if (alert != null)
                        {
                            // Links the stored alert to the page and saves the page, so later Get
                            // and Delete calls reach the alert through AlertId.
                            notepage.AlertId = alert.Id;

                            await notepageservice.UpdateAsync(notepage.Id, notepage);

                            string subtitle = note != null ? note.Title : "Note";

                            await _AddMobileLocalNotification(alert, PageTypeDef.NotePage, subtitle);

                            bAddOrUpdated = true;

                            // Analytics is recorded only for newly added reminders, not for date
                            // changes on an existing alert.
                            analyticsService.TrackReminderAdd("Alert Note Page");
                        }
                    }
                }

                return bAddOrUpdated;
            }
            catch (Exception)
            {
                // Any failure, including one after the alert or the page has already been written,
                // is reported only as false.
                return false;
            }
        }

        /// <summary>
        /// Returns the alarm date of the alert linked to the note page. It returns null when the
        /// page is not found, when no alert comes back for its AlertId, or when a lookup throws.
        /// </summary>
        public async Task<DateTimeOffset?> GetNotePageReminder(string notepageId)
        {
            try
            {
                var notepageservice = _containerService.Resolve<INotePageService>();

                var notepage = await notepageservice.GetByIdAsync(notepageId);

                if (notepage != null)
                {
                    var alert = await _alertService.GetByIdAsync(notepage.AlertId);

                    if (alert != null)
                        return alert.AlarmDate;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes the note page's alert and clears the page's link to it, then removes the
        /// notification. Returns true only when DeleteAsync gave back an alert.
        /// </summary>
        public async Task<bool> DeleteNotePageReminder(string notepageId)
        {
            // Try to delete alert on notepage
            try
            {
                var notepageservice = _containerService.Resolve<INotePageService>();

                var notepage = await notepageservice.GetByIdAsync(notepageId);

                if (notepage != null)
                {
                    // The result of DeleteAsync is used as the deleted alert: its id drives the
                    // notification removal, and whether it is null decides the return value.
                    var alert = await _alertService.DeleteAsync(notepage.AlertId);

                    // The link is cleared and the page saved before the notification step, whether
                    // or not an alert came back.
                    notepage.AlertId = null;

                    await notepageservice.UpdateAsync(notepage.Id, notepage);

                    // Remove mobile local notification
                    await _RemoveMobileLocalNotification(alert);

                    return alert != null;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same flow as the note page version, except that the subtitle comes from the card found
        /// by the page's CardId and falls back to Index card.
        /// </summary>
        public async Task<bool> SetCardPageReminder(string cardpageId, DateTime dateTime)
        {
            DateTimeOffset dateTimeUtc = (DateTimeOffset)DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            // Try to add a new alert on cardpage
            bool bAddOrUpdated = false;

            try
            {
                var cardpageservice = _containerService.Resolve<ICardPageService>();

                var cardpage = await cardpageservice.GetByIdAsync(cardpageId);

                if (cardpage != null)
                {
                    // A null result here sends the card page into the create branch; otherwise
                    // only the date of the existing alert is moved.
                    var alert = await _alertService.GetByIdAsync(cardpage.AlertId);

                    if (alert != null)
                    {
                        alert.AlarmDate = dateTimeUtc;

                        await _alertService.UpdateAsync(alert.Id, alert);

                        bAddOrUpdated = true;

                        // Remove/Add mobile local notification
                        await _RemoveMobileLocalNotification(alert);

                        var cardservice = _containerService.Resolve<ICardService>();

                        var card = await cardservice.GetByIdAsync(cardpage.CardId);

                        // Falls back to Index card when the card is not found.
                        string subtitle = card != null ? card.Title : "Index card";

                        await _AddMobileLocalNotification(alert, PageTypeDef.CardPage, subtitle);
                    }
                    else
                    {
                        var analyticsService = _containerService.Resolve<IAnalyticService>();
                        
                        var cardservice = _containerService.Resolve<ICardService>();

                        var card = await cardservice.GetByIdAsync(cardpage.CardId);

                        // card?.Title leaves the alert title null when the card is missing, while
                        // the notification subtitle still gets the Index card fallback.
                        alert = await _AddANewAlert(card?.Title, PageTypeDef.CardPage, cardpage.BlobImageId, dateTimeUtc);

                        if (alert != null)
                        {
                            // Links the new alert to the card page and saves it, so later Get and
                            // Delete calls reach the alert through AlertId.
                            cardpage.AlertId = alert.Id;

                            await cardpageservice.UpdateAsync(cardpage.Id, cardpage);

                            string subtitle = card != null ? card.Title : "Index card";

                            await _AddMobileLocalNotification(alert, PageTypeDef.CardPage, subtitle);

                            bAddOrUpdated = true;

                            // Tracked only for a new card page reminder, after the link and the
                            // notification are in place.
                            analyticsService.TrackReminderAdd("Alert IndexCard Page");
                        }
                    }
                }

                return bAddOrUpdated;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the alarm date of the card page's linked alert, or null when the page or the
        /// alert is not found or a lookup throws.
        /// </summary>
        public async Task<DateTimeOffset?> GetCardPageReminder(string cardpageId)
        {
            try
            {
                var cardpageservice = _containerService.Resolve<ICardPageService>();

                var cardpage = await cardpageservice.GetByIdAsync(cardpageId);

                if (cardpage != null)
                {
                    var alert = await _alertService.GetByIdAsync(cardpage.AlertId);

                    if (alert != null)
                        return alert.AlarmDate;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes the card page's alert, clears and saves the page's AlertId, then removes the
        /// notification. Returns true only when an alert came back from DeleteAsync.
        /// </summary>
        public async Task<bool> DeleteCardPageReminder(string cardpageId)
        {
            // Try to delete alert on cardpage
            try
            {
                var cardpageservice = _containerService.Resolve<ICardPageService>();

                var cardpage = await cardpageservice.GetByIdAsync(cardpageId);

                if (cardpage != null)
                {
                    var alert = await _alertService.DeleteAsync(cardpage.AlertId);

                    cardpage.AlertId = null;

                    await cardpageservice.UpdateAsync(cardpage.Id, cardpage);

                    // Remove mobile local notification
                    await _RemoveMobileLocalNotification(alert);

                    return alert != null;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Calendar variant. The notification gets no subtitle, so its title is empty and its text
        /// comes from the diary reminder default or setting; a new alert's title comes from the
        /// agenda found by the page's CalendarId.
        /// </summary>
        public async Task<bool> SetCalendarPageReminder(string calendarpageId, DateTime dateTime)
        {
            DateTimeOffset dateTimeUtc = (DateTimeOffset)DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            // Try to add a new alert on calendarpage
            bool bAddOrUpdated = false;

            try
            {
                var calendarpageservice = _containerService.Resolve<ICalendarPageService>();

                var calendarpage = await calendarpageservice.GetByIdAsync(calendarpageId);

                if (calendarpage != null)
                {
                    var alert = await _alertService.GetByIdAsync(calendarpage.AlertId);

                    if (alert != null)
                    {
                        alert.AlarmDate = dateTimeUtc;

                        await _alertService.UpdateAsync(alert.Id, alert);

                        bAddOrUpdated = true;

                        // Remove/Add mobile local notification
                        await _RemoveMobileLocalNotification(alert);

                        // Passing null as the subtitle, here and in the create branch, is what
                        // gives calendar notifications an empty title.
                        await _AddMobileLocalNotification(alert, PageTypeDef.CalendarPage, null);
                    }
                    else
                    {
                        var analyticsService = _containerService.Resolve<IAnalyticService>();
                                                
                        var agendaservice = _containerService.Resolve<IAgendaService>();

                        var agenda = await agendaservice.GetByIdAsync(calendarpage.CalendarId);

                        // agenda?.Title leaves the alert title null when the agenda is not found.
                        alert = await _AddANewAlert(agenda?.Title, PageTypeDef.CalendarPage, calendarpage.BlobImageId, dateTimeUtc);

                        if (alert != null)
                        {
                            // Links the new alert to the calendar page and saves the page before
                            // the notification is registered.
                            calendarpage.AlertId = alert.Id;

                            await calendarpageservice.UpdateAsync(calendarpage.Id, calendarpage);

                            await _AddMobileLocalNotification(alert, PageTypeDef.CalendarPage, null);

                            bAddOrUpdated = true;

                            analyticsService.TrackReminderAdd("Alert Calendar Page");
                        }
                    }
                }

                return bAddOrUpdated;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the alarm date of the calendar page's linked alert, or null when the page or the
        /// alert is not found or a lookup throws.
        /// </summary>
        public async Task<DateTimeOffset?> GetCalendarPageReminder(string calendarpageId)
        {
            try
            {
                var calendarpageservice = _containerService.Resolve<ICalendarPageService>();

                var calendarpage = await calendarpageservice.GetByIdAsync(calendarpageId);

                if (calendarpage != null)
                {
                    var alert = await _alertService.GetByIdAsync(calendarpage.AlertId);

                    if (alert != null)
                        return alert.AlarmDate;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes the calendar page's alert, clears and saves its AlertId, then removes the
        /// notification. Returns true only when an alert came back from DeleteAsync.
        /// </summary>
        public async Task<bool> DeleteCalendarPageReminder(string calendarpageId)
        {
            // Try to delete alert on calendarpage
            try
            {
                var calendarpageservice = _containerService.Resolve<ICalendarPageService>();

                var calendarpage = await calendarpageservice.GetByIdAsync(calendarpageId);

                if (calendarpage != null)
                {
                    var alert = await _alertService.DeleteAsync(calendarpage.AlertId);

                    calendarpage.AlertId = null;

                    await calendarpageservice.UpdateAsync(calendarpage.Id, calendarpage);

                    // Remove mobile local notification
                    await _RemoveMobileLocalNotification(alert);

                    return alert != null;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Memo variant. A new alert always gets the fixed title MEMO, so no item lookup is made,
        /// and notifications are registered with no subtitle, which gives them an empty title.
        /// </summary>
        public async Task<bool> SetMemoPageReminder(string memoId, DateTime dateTime)
        {
            DateTimeOffset dateTimeUtc = (DateTimeOffset)DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            // Try to add a new alert on memo
            bool bAddOrUpdated = false;

            try
            {
                var memoservice = _containerService.Resolve<IMemoPageService>();

                var memopage = await memoservice.GetByIdAsync(memoId);

                if (memopage != null)
                {
                    var alert = await _alertService.GetByIdAsync(memopage.AlertId);

                    if (alert != null)
                    {
                        alert.AlarmDate = dateTimeUtc;

                        await _alertService.UpdateAsync(alert.Id, alert);

                        bAddOrUpdated = true;

                        // Remove/Add mobile local notification
                        await _RemoveMobileLocalNotification(alert);

                        await _AddMobileLocalNotification(alert, PageTypeDef.MemoPage, null);
                    }
                    else
                    {
                        var analyticsService = _containerService.Resolve<IAnalyticService>();
                                                
                        alert = await _AddANewAlert("MEMO", PageTypeDef.MemoPage, memopage.BlobImageId, dateTimeUtc);

                        if (alert != null)
                        {
                            // Links the new alert to the memo page and saves the page, so later
                            // Get and Delete calls can find the alert.
                            memopage.AlertId = alert.Id;

                            await memoservice.UpdateAsync(memopage.Id, memopage);

                            await _AddMobileLocalNotification(alert, PageTypeDef.MemoPage, null);

                            bAddOrUpdated = true;

                            analyticsService.TrackReminderAdd("Alert Memo Page");
                        }
                    }
                }

                return bAddOrUpdated;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the alarm date of the memo page's linked alert, or null when the page or the
        /// alert is not found or a lookup throws.
        /// </summary>
        public async Task<DateTimeOffset?> GetMemoPageReminder(string memoId)
        {
            try
            {
                var memoservice = _containerService.Resolve<IMemoPageService>();

                var memopage = await memoservice.GetByIdAsync(memoId);

                if (memopage != null)
                {
                    var alert = await _alertService.GetByIdAsync(memopage.AlertId);

                    if (alert != null)
                        return alert.AlarmDate;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes the memo page's alert, clears and saves its AlertId, then removes the
        /// notification. Returns true only when an alert came back from DeleteAsync.
        /// </summary>
        public async Task<bool> DeleteMemoPageReminder(string memoId)
        {
            // Try to delete alert on memo
            try
            {
                var memoservice = _containerService.Resolve<IMemoPageService>();

                var memopage = await memoservice.GetByIdAsync(memoId);

                if (memopage != null)
                {
                    var alert = await _alertService.DeleteAsync(memopage.AlertId);

                    memopage.AlertId = null;

                    await memoservice.UpdateAsync(memopage.Id, memopage);

                    // Remove mobile local notification
                    await _RemoveMobileLocalNotification(alert);

                    return alert != null;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Flashcard folder variant. The folder's own title serves as both the alert title and the
        /// notification subtitle, so no second item lookup is made.
        /// </summary>
        public async Task<bool> SetFlashCardFolderReminder(string flashcardfolderId, DateTime dateTime)
        {
            DateTimeOffset dateTimeUtc = (DateTimeOffset)DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            // Try to add a new alert on flashcard folder
            bool bAddOrUpdated = false;

            try
            {
                var flashcardfolderservice = _containerService.Resolve<IFlashCardFolderService>();

                var flashcardfolder = await flashcardfolderservice.GetByIdAsync(flashcardfolderId);

                if (flashcardfolder != null)
                {
                    var alert = await _alertService.GetByIdAsync(flashcardfolder.AlertId);

                    if (alert != null)
                    {
                        alert.AlarmDate = dateTimeUtc;

                        await _alertService.UpdateAsync(alert.Id, alert);

                        bAddOrUpdated = true;

                        // Remove/Add mobile local notification
                        await _RemoveMobileLocalNotification(alert);

                        // The folder is non-null in this branch, so the subtitle is its title; a
                        // null title reaches the notification as a null subtitle and gives an
                        // empty title.
                        string subtitle = flashcardfolder != null ? flashcardfolder.Title : "Flashcard deck";

                        await _AddMobileLocalNotification(alert, PageTypeDef.FlashCardFolder, subtitle);
                    }
                    else
                    {
                        var analyticsService = _containerService.Resolve<IAnalyticService>();

                        // Null is passed for the blob image, so flashcard folder alerts carry no
                        // BlobImageId.
                        alert = await _AddANewAlert(flashcardfolder?.Title, PageTypeDef.FlashCardFolder, null, dateTimeUtc);

                        if (alert != null)
                        {
                            // Links the new alert to the folder and saves the folder before the
                            // notification is registered.
                            flashcardfolder.AlertId = alert.Id;

                            await flashcardfolderservice.UpdateAsync(flashcardfolder.Id, flashcardfolder);

                            string subtitle = flashcardfolder != null ? flashcardfolder.Title : "Flashcard deck";

                            await _AddMobileLocalNotification(alert, PageTypeDef.FlashCardFolder, subtitle);

                            bAddOrUpdated = true;

                            analyticsService.TrackReminderAdd("Alert Flashcard Deck");
                        }
                    }
                }

                return bAddOrUpdated;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the alarm date of the folder's linked alert, or null when the folder or the
        /// alert is not found or a lookup throws.
        /// </summary>
        public async Task<DateTimeOffset?> GetFlashCardFolderReminder(string flashcardfolderId)
        {
            try
            {
                var flashcardfolderservice = _containerService.Resolve<IFlashCardFolderService>();

                var flashcardfolder = await flashcardfolderservice.GetByIdAsync(flashcardfolderId);

                if (flashcardfolder != null)
                {
                    var alert = await _alertService.GetByIdAsync(flashcardfolder.AlertId);

                    if (alert != null)
                        return alert.AlarmDate;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes the folder's alert, clears and saves its AlertId, then removes the notification.
        /// Returns true only when an alert came back from DeleteAsync.
        /// </summary>
        public async Task<bool> DeleteFlashCardFolderReminder(string flashcardfolderId)
        {
            // Try to delete alert on flashcard folder
            try
            {
                var flashcardfolderservice = _containerService.Resolve<IFlashCardFolderService>();

                var flashcardfolder = await flashcardfolderservice.GetByIdAsync(flashcardfolderId);

                if (flashcardfolder != null)
                {
                    var alert = await _alertService.DeleteAsync(flashcardfolder.AlertId);

                    flashcardfolder.AlertId = null;

                    await flashcardfolderservice.UpdateAsync(flashcardfolder.Id, flashcardfolder);

                    // Remove mobile local notification
                    await _RemoveMobileLocalNotification(alert);

                    return alert != null;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the note page whose link holds the given alert id. The page service call returns
        /// the DTO directly without being awaited, and any exception gives null.
        /// </summary>
        public NotePageDTO GetReminderNotePage(string alertId)
        {
            try
            {
                var notepageservice = _containerService.Resolve<INotePageService>();

                return notepageservice.GetByAlertIdAsync(alertId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the card page linked to the given alert id, resolving the card page service on
        /// each call; any exception gives null.
        /// </summary>
        public CardPageDTO GetReminderCardPage(string alertId)
        {
            try
            {
                var cardpageservice = _containerService.Resolve<ICardPageService>();

                return cardpageservice.GetByAlertIdAsync(alertId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the calendar page linked to the given alert id, resolving the calendar page
        /// service on each call; any exception gives null.
        /// </summary>
        public CalendarPageDTO GetReminderCalendarPage(string alertId)
        {
            try
            {
                var calendarpageservice = _containerService.Resolve<ICalendarPageService>();

                return calendarpageservice.GetByAlertIdAsync(alertId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the memo page linked to the given alert id, resolving the memo page service on
        /// each call; any exception gives null.
        /// </summary>
        public MemoPageDTO GetReminderMemoPage(string alertId)
        {
            try
            {
                var memoservice = _containerService.Resolve<IMemoPageService>();

                return memoservice.GetByAlertIdAsync(alertId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the flashcard folder linked to the given alert id, resolving the folder service on
        /// each call; any exception gives null.
        /// </summary>
        public FlashCardFolderDTO GetReminderFlashCardFolder(string alertId)
        {
            try
            {
                var flashcardfolderService = _containerService.Resolve<IFlashCardFolderService>();

                return flashcardfolderService.GetByAlertIdAsync(alertId);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
