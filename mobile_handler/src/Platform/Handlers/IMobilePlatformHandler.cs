using mobile_handler.Domain.Models;
using mobile_handler.Domain.Models.Attributes;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace mobile_handler.Domain.Platform.Handlers
{
    /// <summary>
    /// Services each phone platform must provide to the shared app code; implemented once per
    /// platform.
    /// </summary>
    public interface IMobilePlatformHandler
    {
        /// <summary>
        /// Same return type as GetMobileVersion; which fields each fills is left to the platform.
        /// </summary>
        Task<MobileVersion> GetMobileCompleteVersion(CancellationToken token = default(CancellationToken));
        /// <summary>
        /// Get device informations.
        /// Used to bind context in BugSnag, and manage multi-device in JALDEVAN.
        /// </summary>
        /// <returns>Return a MobileVersion containing up to 8 elements.</returns>
        /// <param name="token">Cancellation token.</param>
        Task<MobileVersion> GetMobileVersion(CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Check whether the device is connected to the internet.
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        bool IsInternetConnected(CancellationToken token = default(CancellationToken));

        /// <summary>
        /// used on app launch to ask the mobile platform to not use the network when creating a memo, a note, etc.
        /// It will use the network at the next app restart.
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        Task SwitchWifiOnly(Boolean wifionly, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Save user tokens to secure storage to be able to restore during next app session if user did not have closed it with a backup/restore.
        /// </summary>
        /// <param name="authtokens">jalveLix and IDP tokens.</param>
        /// <param name="token">Cancellation token.</param>
        Task SaveAuthTokensToSecureStorage(AuthSecureTokens authtokens, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Save lanague to secure storage of mobile
        /// </summary>
        /// <param name="language">language selected</param>
        /// <param name="token">Cancellation token.</param>
        Task SetLanguageToSecureStorage(string language, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Reads back the value saved by SetLanguageToSecureStorage.
        /// </summary>
        Task<string> GetLanguageFromSecureStorage(CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Restore user tokens from secure storage to be able to restore during next app session if user did not have closed it with a backup/restore.
        /// Return null if no user tokens found.
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        Task<AuthSecureTokens> RestoreAuthTokensFromSecureStorage(CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Remove authentification informations from secure storage.
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        Task RemoveAuthTokensFromSecureStorage(CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Get MixPanel distinct id
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        Task<String> GetMixPanelDistinctId(CancellationToken token = default(CancellationToken));


        /// <summary>
        /// Request user authorization to import external device calendars
        /// </summary>
        /// <param name="token">Cancellation token</param>
        Task<bool> RequestPermissionExternalCalendars(CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Check if user has activate autorization for use of calendars on device
        /// </summary>
        Task<bool> GetPermissionExternalCalendarStatus();

        /// <summary>
        /// Get a list of all calendar registered on the « natives » local device calendar
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        Task<IEnumerable<MobileCalendar>> ImportExternalCalendars(CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Get a registered event on the « natives » local device calendar
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        /// <param name="calendarid">Id of the device calendar where event is registered.</param>
        /// <param name="startDate">Start Date in UTCTimeZone of the event.</param>
        /// <param name="endDate">End Date in UTCTimeZone of the event.</param>
        Task<IEnumerable<MobileCalendarEvent>> ImportExternalEvents(String calendarid, DateTimeOffset startDate, DateTimeOffset endDate, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Create a local notification on the phone
        /// </summary>
        /// <param name="title">Title of the notification</param>
        /// <param name="message">Content of the notification</param>
        /// <param name="alertid">THe identifier of the object of the notification and not the alert identifier</param>
        /// <param name="type">Define the type of notification to distinguish them beetween each other</param>
        /// <param name="alarmdate">Execution date of the notification</param>
        /// <param name="delayminutes">Reminder time of the notification in minutes</param>
        /// <param name="sound">Name of the sound to play for notification</param>
        /// <param name="token">Cancellation token.</param>
        Task<bool> AddNotification(string title, string message, string alertid, MobileLocalNotificationType type, DateTimeOffset alarmdate, int delayminutes, bool sound, CancellationToken token = default(CancellationToken));


        /// <summary>
        /// Cancel a local notification
        /// </summary>
        /// <param name="alertid">Identifier of the object where alert is created</param>
        /// <param name="token">Cancellation token.</param>
        Task<bool> RemoveNotification(string alertid, CancellationToken token = default(CancellationToken));


        /// <summary>
        /// Save cgu version user accepted to secure mobile storage
        /// </summary>
        Task SaveCguVersionToSecureStorage(int? cguVersion);

        /// <summary>
        /// Get cgu version user accepted from  mobile storage
        /// </summary>
        Task<int> GetCguVersionFromSecureStorage();

        /// <summary>
        /// Delete older files after the key migration from SHA1 to SHA2
        /// </summary>
        Task<bool> OldFileDeletion();

        ///<summary>
        /// Determined if the user has been migrated or not on the application
        ///</summary>
        bool IsAppMigrated();

        /// <summary>
        /// Stored date for the migration pop-up; SetMigrationPopUpDate writes it.
        /// </summary>
        Task<DateTime> GetMigrationPopUpDate();
        /// <summary>
        /// Records the date read back by GetMigrationPopUpDate.
        /// </summary>
        Task SetMigrationPopUpDate();
        /// <summary>
        /// Get the launch date of the "Quizz confidentiality" pop-up
        /// If we have anything in SecureStorage, we resume the Date in it.
        /// Else we ask for today's date. This date is saved in secureStorage
        /// </summary>
        Task<DateTime> GetQuizPopUpDate();
        /// <summary>
        /// Set the launch date of the "Quizz confidentiality" pop-up at today's date
        /// </summary>
        Task SetQuizPopUpDate();

        /// <summary>
        /// Set the date when the user uses the app for the first time.
        /// This date is today and Local Date.
        /// </summary>
        Task SetFirstLaunchDate();

        /// <summary>
        /// get the date of first launch
        /// </summary>
        Task<DateTime> GetFirstLaunchDate();

        /// <summary>
        /// Get a byted table from a selected file ressource
        /// </summary>
        /// <param name="fileName">Name of the file</param>
        /// <returns>Byte[] of the selected file</returns>
        byte[] GetByteOfRessourceFile(string fileName);

        /// <summary>
        /// Open web view with given url
        /// </summary>
        /// <param name="url">Url</param>
        Task OpenUrlAsync(string url);
    }
}
