/*
 * Declares the contract for the user's profile settings. It covers the app version strings, three
 * profile option values, calendar sync, scan reminders, export, classification, alert and tutorial
 * toggles, the user picture, first-scan tracking and the choice of an external calendar. Several
 * settings are a read-only property paired with an awaitable Set method, while the other toggles
 * are plain get/set properties. External calendars are exchanged as ExternalCalendarDTO values:
 * one method lists them and others store, read back or clear the current one.
 */
using main_shared.ModelsDTO.Calendar;
using sync_shared.Services.OpenAPI.v4;

namespace main_shared.Domain.Services;

public interface ISharedUserProfileService
{
    string AppVersion { get; }
    string AppCompleteVersion { get; }

    ProfileOptionTypeDef ProfileOption { get; }
    ProfileAgeOptionTypeDef ProfileAgeOption { get; }
    ProfileProOptionTypeDef ProfileProOption { get; }
    /// <summary>
    /// All three options are passed together, so changing one means supplying the current values of
    /// the other two.
    /// </summary>
    Task<bool> SetProfileOptions(ProfileOptionTypeDef opt, ProfileAgeOptionTypeDef optAge, ProfileProOptionTypeDef optPro);
    bool GetProfileOptionsAndUpdateOneSignal();

    bool SyncCalendarEnabled { get; }
    Task SetSyncCalendarEnabled(bool value);
    Task<bool> IsSyncCalendarEnabled();

    bool RemindMeToScanEnabled { get; }
    Task SetRemindMeToScanEnabled(bool value);
    int RemindMeToScanDays { get; }
    Task SetRemindMeToScanDays(int value);
    TimeSpan RemindMeToScanHourMinutes { get; }
    Task SetRemindMeToScanHourMinutes(TimeSpan value);

    bool EvernoteEnabled { get; set; }
    bool EvernoteExportNotesEnabled { get; set; }
    bool EvernoteExportFoldernamesEnabled { get; set; }

    bool NotesClassificationEnabled { get; set; }
    bool CardsClassificationEnabled { get; set; }
    bool FlashcardsClassificationEnabled { get; set; }
    bool GeoLocalisationEnabled { get; set; }
    bool RestrictToWifiOnlyEnabled { get; set; }
    bool ReminderPopupEnabled { get; set; }
    bool SoundAlertsEnabled { get; set; }
    int DurationBeforeAlertMinutes { get; set; }

    bool NoteTutorialEnabled { get; set; }
    bool CardTutorialEnabled { get; set; }
    bool FlashcardTutorialEnabled { get; set; }

    Task<bool> InitSettingsPlateformAndDeviceAsyncs();

    Task<string> GetUserPictureImagePathAsync();
    Task<bool> SetUserPictureImageAsync(string imagefullpath, CancellationToken token = default);

    Task<bool> SetFirstScanIfNeeded(int paperId);
    Task SetFirstScanPropertiesOnce(int paperID);

    /// <summary>
    /// The token defaults to CancellationToken.None, so callers may leave it out.
    /// </summary>
    Task<IEnumerable<ExternalCalendarDTO>> ListOfExternalCalendars(CancellationToken token = default(CancellationToken));

    Task<bool> SetCurrentExternalCalendar(ExternalCalendarDTO externalcalendar);
    Task ResetCurrentExternalCalendar();
    Task<ExternalCalendarDTO> GetCurrentExternalCalendar();

    void SendNewUserToOneSignal();
    void SetFirstScanToOneSignal();
}
