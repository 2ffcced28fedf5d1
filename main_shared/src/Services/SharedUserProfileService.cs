using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using http_shared.Domain.Services;
using main_shared.Aggregations;
using main_shared.Configuration;
using main_shared.Domain.Plateform;
using main_shared.Domain.Services;
using main_shared.ModelsDTO.Calendar;
using mobile_handler.Domain.Models.Attributes;
using mobile_handler.Domain.Platform.Handlers;
using onesignal_shared.Domain.Services;
using sync_shared.Domain.Services.Extension;
using sync_shared.Services.Extension;
using sync_shared.Services.OpenAPI.v4;

namespace main_shared.Services
{
    /// <summary>
    /// The user's preferences live in the platform settings ("$B_", "$I_", "$S_" keys of
    /// SettingsConstant); the getters return the default while a key has never been stored. The
    /// profile options and the first scan also go to the profile server and to OneSignal.
    /// </summary>
    public class SharedUserProfileService : ISharedUserProfileService
    {
        private readonly IContainer _containerService;
        private readonly IHttpClientAccount _httpClientAccount;
        private readonly IUserProfileService _userProfileService;

        public SharedUserProfileService(IContainer containerService, IHttpClientAccount httpClientAccount)
        {
            _containerService = containerService;
            _httpClientAccount = httpClientAccount;
            // The profile server client is built here from the account client, so its calls go
            // through the same account as the other services.
            _userProfileService = new UserProfileService("https://newdata-eu-mservice.example", httpClientAccount);
        }

        /// <summary>
        /// Resolved on every use and never in the constructor, so the settings service need not be
        /// registered when this service is built.
        /// </summary>
        private ISettingsPlatformService _settings => _containerService.Resolve<ISettingsPlatformService>();

        public string AppVersion => _settings.GetMobileVersion().AppVersion;
        public string AppCompleteVersion => _settings.GetMobileCompleteVersion().AppVersion;

        /// <summary>
        /// Any stored int is cast without a range check, so a value with no matching enum member
        /// still comes back as that number.
        /// </summary>
        public ProfileOptionTypeDef ProfileOption => (ProfileOptionTypeDef)_getInt(SettingsConstant.cUserProfileOptionsKey, SettingsConstant.defaultUserProfileOptionsValue);
        public ProfileAgeOptionTypeDef ProfileAgeOption => (ProfileAgeOptionTypeDef)_getInt(SettingsConstant.cUserProfileAgeOptionsKey, SettingsConstant.defaultUserProfileAgeOptionsValue);
        public ProfileProOptionTypeDef ProfileProOption => (ProfileProOptionTypeDef)_getInt(SettingsConstant.cUserProfileProOptionsKey, SettingsConstant.defaultUserProfileProOptionsValue);

        /// <summary>
        /// Kept locally only when the profile server accepted them.
        /// </summary>
        public async Task<bool> SetProfileOptions(ProfileOptionTypeDef opt, ProfileAgeOptionTypeDef optAge, ProfileProOptionTypeDef optPro)
        {
            // The server is asked first. On failure nothing local changes and OneSignal is not
            // told.
            var response = await _userProfileService.SetProfileOptionsAsync(new ProfileOptionDTO() { ProFileOption = opt, ProFileAgeOption = optAge, ProFileProOption = optPro });
            if (!response.Success)
            {
                return false;
            }
            await _settings.SetPropertyFromIntAsync(SettingsConstant.cUserProfileOptionsKey, (int)opt);
            await _settings.SetPropertyFromIntAsync(SettingsConstant.cUserProfileAgeOptionsKey, (int)optAge);
            await _settings.SetPropertyFromIntAsync(SettingsConstant.cUserProfileProOptionsKey, (int)optPro);
            // ReturnDefault yields null when OneSignal is not registered, and then the call is
            // skipped.
            _containerService.Resolve<IOneSignalService>(IfUnresolved.ReturnDefault)?.SetProfile((int)opt, (int)optAge, (int)optPro);
            return true;
        }

        /// <summary>
        /// The server profile is read in the background; the result only tells it was started.
        /// </summary>
        public bool GetProfileOptionsAndUpdateOneSignal()
        {
            // Not awaited, but the settings are written on the caller's thread: the store's
            // context is shared and the main page writes its own settings meanwhile.
            new Func<Task>(async () =>
            {
                // Nothing awaits this task, so every failure is dropped here and the stored
                // options stay as they were.
                try
                {
                    var response = await _userProfileService.GetUserProfileAsync();
                    // A successful answer with no Item also leaves the settings untouched.
                    if (response.Success && response.Item != null)
                    {
                        await _settings.SetPropertyFromIntAsync(SettingsConstant.cUserProfileOptionsKey, (int)response.Item.ProFileOption);
                        await _settings.SetPropertyFromIntAsync(SettingsConstant.cUserProfileAgeOptionsKey, (int)response.Item.ProFileAgeOption);
                        await _settings.SetPropertyFromIntAsync(SettingsConstant.cUserProfileProOptionsKey, (int)response.Item.ProFileProOption);
                        _containerService.Resolve<IOneSignalService>(IfUnresolved.ReturnDefault)?.SetProfile((int)response.Item.ProFileOption, (int)response.Item.ProFileAgeOption, (int)response.Item.ProFileProOption);
                    }
                }
                catch (Exception)
                {
                }
            })();
            // True even when the request later fails, because it has not run yet.
            return true;
        }

        public bool SyncCalendarEnabled => _getBool(SettingsConstant.cSyncCalendarActiveKey, SettingsConstant.defaultSyncCalendarActiveValue);

        /// <summary>
        /// Turning it on asks the device for the calendar permission; it stays off when refused.
        /// </summary>
        public async Task SetSyncCalendarEnabled(bool value)
        {
            if (value)
            {
                // The permission answer replaces the requested value, so a refusal stores false.
                value = await _containerService.Resolve<IMobilePlatformHandler>().RequestPermissionExternalCalendars();
            }
            await _settings.SetPropertyFromBoolAsync(SettingsConstant.cSyncCalendarActiveKey, value);
            var device = await _settings.GetCurrentDeviceSetting();
            // Without a device record only the local setting changes.
            if (device != null)
            {
                device.IsCalendarEnabled = value;
                await _settings.UpdateDeviceSettingsAsync(device.Id, device);
            }
        }

        public async Task<bool> IsSyncCalendarEnabled()
        {
            // The permission is checked every time because it can be withdrawn outside the app.
            // The && skips the query while the setting is off.
            return SyncCalendarEnabled && await _containerService.Resolve<IMobilePlatformHandler>().GetPermissionExternalCalendarStatus();
        }

        public bool RemindMeToScanEnabled => _getBool(SettingsConstant.cRemindMeToScanActiveKey, SettingsConstant.defaultRemindMeToScanActiveValue);

        public async Task SetRemindMeToScanEnabled(bool value)
        {
            await _settings.SetPropertyFromBoolAsync(SettingsConstant.cRemindMeToScanActiveKey, value);
            // Every change rebuilds all seven reminders from the three stored values.
            await _UpdateScanReminders();
        }

        /// <summary>
        /// One bit a weekday, Sunday the lowest (SharedConstant.ScanSunday ... ScanSaturday).
        /// </summary>
        public int RemindMeToScanDays => _getInt(SettingsConstant.cRemindMeToScanDaysKey, SettingsConstant.defaultRemindMeToScanDaysValue);

        public async Task SetRemindMeToScanDays(int value)
        {
            await _settings.SetPropertyFromIntAsync(SettingsConstant.cRemindMeToScanDaysKey, value);
            await _UpdateScanReminders();
        }

        /// <summary>
        /// Stored as minutes past midnight.
        /// </summary>
        public TimeSpan RemindMeToScanHourMinutes => TimeSpan.FromMinutes(_getInt(SettingsConstant.cRemindMeToScanHourMinutesKey, SettingsConstant.defaultRemindMeToScanHourMinutesKValue));

        public async Task SetRemindMeToScanHourMinutes(TimeSpan value)
        {
            // TotalMinutes is truncated, so seconds are dropped. For example, 08:30:45 is stored
            // as 510.
            await _settings.SetPropertyFromIntAsync(SettingsConstant.cRemindMeToScanHourMinutesKey, (int)value.TotalMinutes);
            await _UpdateScanReminders();
        }

        /// <summary>
        /// Each weekday has one fixed notification id: all are removed, then the chosen days are
        /// scheduled at their next occurrence of the chosen time. The device record follows.
        /// </summary>
        private async Task _UpdateScanReminders()
        {
            // Sunday comes first, so the index equals both the DayOfWeek number and the bit
            // position in the stored days.
            string[] dayNotificationIds = { SharedConstant.ScanSundayNotificationId, SharedConstant.ScanMondayNotificationId, SharedConstant.ScanTuesdayNotificationId,
                SharedConstant.ScanWednesdayNotificationId, SharedConstant.ScanThursdayNotificationId, SharedConstant.ScanFridayNotificationId, SharedConstant.ScanSaturdayNotificationId };
            var mobileHandler = _containerService.Resolve<IMobilePlatformHandler>();
            bool enabled = RemindMeToScanEnabled;
            int days = RemindMeToScanDays;
            TimeSpan time = RemindMeToScanHourMinutes;

            // Falls back to the default text while no reminder text has been stored.
            string text = await _settings.GetPropertyToStringAsync(SettingsConstant.cYouHaveAReminderToScanKey) ?? SettingsConstant.defaultYouHaveAReminderToScanValue;
            bool sound = _getBool(SettingsConstant.cSoundAlertsActiveKey, SettingsConstant.defaultSoundAlertsActiveValue);
            for (int day = 0; day < 7; day++)
            {
                // Each day is removed before it is re-added. A day switched off, or all days when
                // disabled, loses its notification, and no day is scheduled twice.
                await mobileHandler.RemoveNotification(dayNotificationIds[day]);
                // The reminder is scheduled only when it is enabled and this day's bit is set.
                if (enabled && (days & (1 << day)) != 0)
                {
                    // This is the number of days ahead, from 0 to 6. For example, today Wednesday
                    // (3) and day Monday (1) give (1 - 3 + 7) % 7 = 5. The same weekday gives 0,
                    // meaning today at the chosen time.
                    DateTimeOffset next = DateTimeOffset.Now.Date.AddDays((day - (int)DateTimeOffset.Now.DayOfWeek + 7) % 7) + time;
                    // Today's time already reached or passed moves the reminder to the same
                    // weekday next week.
                    if (next <= DateTimeOffset.Now)
                    {
                        next = next.AddDays(7);
                    }
                    await mobileHandler.AddNotification(text, "", dayNotificationIds[day], MobileLocalNotificationType.RemindMeToScan, next, 0, sound);
                }
            }

            var device = await _settings.GetCurrentDeviceSetting();
            if (device != null)
            {
                device.IsScanReminderEnabled = enabled;
                device.ScanReminderDay = days;
                // The device record keeps the time as separate hour and minute fields.
                device.ScanReminderHour = time.Hours;
                device.ScanReminderMinute = time.Minutes;
                await _settings.UpdateDeviceSettingsAsync(device.Id, device);
            }
        }

        public bool EvernoteEnabled
        {
            get => _getBool(SettingsConstant.cEvernoteActiveKey, SettingsConstant.defaultEvernoteActiveValue);
            set => _setBool(SettingsConstant.cEvernoteActiveKey, value);
        }
        public bool EvernoteExportNotesEnabled
        {
            get => _getBool(SettingsConstant.cEvernoteExportNotesActiveKey, SettingsConstant.defaultEvernoteExportNotesActiveValue);
            set => _setBool(SettingsConstant.cEvernoteExportNotesActiveKey, value);
        }
        public bool EvernoteExportFoldernamesEnabled
        {
            get => _getBool(SettingsConstant.cEvernoteExportFoldernamesActiveKey, SettingsConstant.defaultEvernoteExportFoldernamesActiveValue);
            set => _setBool(SettingsConstant.cEvernoteExportFoldernamesActiveKey, value);
        }
        public bool NotesClassificationEnabled
        {
            get => _getBool(SettingsConstant.cNotesClassificationActiveKey, SettingsConstant.defaultNotesClassificationActiveValue);
            // Only settings with a field on the device record pass a change, and it is applied
            // after the local value is stored.
            set => _setBool(SettingsConstant.cNotesClassificationActiveKey, value, d => d.IsNotesClassifiedByColor = value);
        }
        public bool CardsClassificationEnabled
        {
            get => _getBool(SettingsConstant.cCardsClassificationActiveKey, SettingsConstant.defaultCardsClassificationActiveValue);
            set => _setBool(SettingsConstant.cCardsClassificationActiveKey, value, d => d.IsCardsClassifiedByColor = value);
        }
        public bool FlashcardsClassificationEnabled
        {
            get => _getBool(SettingsConstant.cFlashcardsClassificationActiveKey, SettingsConstant.defaultFlashcardsClassificationActiveValue);
            set => _setBool(SettingsConstant.cFlashcardsClassificationActiveKey, value, d => d.IsFlashCardsClassifiedByColor = value);
        }
        public bool GeoLocalisationEnabled
        {
            get => _getBool(SettingsConstant.cGeoLocalisationActiveKey, SettingsConstant.defaultGeoLocalisationActiveValue);
            set => _setBool(SettingsConstant.cGeoLocalisationActiveKey, value, d => d.IsGeolocationEnabled = value);
        }
        public bool RestrictToWifiOnlyEnabled
        {
            get => _getBool(SettingsConstant.cRestrictToWifiOnlyActiveKey, SettingsConstant.defaultRestrictToWifiOnlyActiveValue);
            set
            {
                _setBool(SettingsConstant.cRestrictToWifiOnlyActiveKey, value, d => d.IsWifiSynchronizationEnabled = value);
                // Runs after the setting is stored. The wait blocks the caller, and a failure
                // comes back wrapped in an AggregateException.
                Task.Run(async () => await _containerService.Resolve<IMobilePlatformHandler>().SwitchWifiOnly(value)).Wait();
            }
        }
        public bool ReminderPopupEnabled
        {
            get => _getBool(SettingsConstant.cReminderPopupActiveKey, SettingsConstant.defaultReminderPopupActiveValue);
            set => _setBool(SettingsConstant.cReminderPopupActiveKey, value, d => d.IsNotificationEnabled = value);
        }
        public bool SoundAlertsEnabled
        {
            get => _getBool(SettingsConstant.cSoundAlertsActiveKey, SettingsConstant.defaultSoundAlertsActiveValue);
            set => _setBool(SettingsConstant.cSoundAlertsActiveKey, value, d => d.IsSoundEnabled = value);
        }
        public int DurationBeforeAlertMinutes
        {
            get => _getInt(SettingsConstant.cDurationBeforeAlertMinutesKey, SettingsConstant.defaultDurationBeforeAlertMinutesValue);
            // Blocks until both the local value and the device record's SnoozeMinutes are written.
            set => Task.Run(async () =>
            {
                await _settings.SetPropertyFromIntAsync(SettingsConstant.cDurationBeforeAlertMinutesKey, value);
                await _UpdateDevice(d => d.SnoozeMinutes = value);
            }).Wait();
        }
        public bool NoteTutorialEnabled
        {
            get => _getBool(SettingsConstant.cNoteTutorialActiveKey, SettingsConstant.defaultNoteTutorialActiveValue);
            set => _setBool(SettingsConstant.cNoteTutorialActiveKey, value);
        }
        public bool CardTutorialEnabled
        {
            get => _getBool(SettingsConstant.cCardTutorialActiveKey, SettingsConstant.defaultCardTutorialActiveValue);
            set => _setBool(SettingsConstant.cCardTutorialActiveKey, value);
        }
        public bool FlashcardTutorialEnabled
        {
            get => _getBool(SettingsConstant.cFlashcardTutorialActiveKey, SettingsConstant.defaultFlashcardTutorialActiveValue);
            set => _setBool(SettingsConstant.cFlashcardTutorialActiveKey, value);
        }

        /// <summary>
        /// The first start writes the local settings from the device record, then sets those the
        /// device must set anew (reminders, calendar); later starts keep them. The record then gets
        /// the running app and OS versions.
        /// </summary>
        public async Task<bool> InitSettingsPlateformAndDeviceAsyncs()
        {
            try
            {
                if (await _settings.InitSettingsPlateformAndDevices())
                {
                    await _settings.SynchronisePlateformSettingsWithDeviceSettingsAsync();
                }
                // Runs on every start, first or not.
                await _settings.UpdateDeviceSettingsVersions();
                return true;
            }
            catch (Exception)
            {
                // Any failure while starting is reported as false and not rethrown.
                return false;
            }
        }

        /// <summary>
        /// The local copy of the user's picture, fetched from blob storage when missing, else the
        /// default picture.
        /// </summary>
        public async Task<string> GetUserPictureImagePathAsync()
        {
            var contactAggregation = new ContactAggregation();
            string userId = _httpClientAccount.UserID;
            // The download is tried only when there is no local copy and the device is online.
            // Offline, the default picture is returned.
            if (!contactAggregation.IsPictureExistsInContact(userId) && _httpClientAccount.IsConnectedToInternet())
            {
                await new ContactSynchroAggregation(_containerService).DownloadBlobUserPictureAsync(userId, default);
            }
            // Checked again because the download may not have produced a file.
            return contactAggregation.IsPictureExistsInContact(userId) ? contactAggregation.GetPictureFullPathInContact(userId) : contactAggregation.GetDefaultUserPictureFullPath();
        }

        public async Task<bool> SetUserPictureImageAsync(string imagefullpath, CancellationToken token = default)
        {
            return await new ContactSynchroAggregation(_containerService).SetAndUploadUserPicture(imagefullpath, _httpClientAccount.UserID, token);
        }

        public async Task<bool> SetFirstScanIfNeeded(int paperId)
        {
            // Once the first scan is recorded this returns false and OneSignal is not told again.
            if (_getBool(SettingsConstant.cFirstScanDoneKey, SettingsConstant.defaultFirstScanDoneValue))
            {
                return false;
            }
            // This also checks the flag, so it can be called on its own without recording the scan
            // twice.
            await SetFirstScanPropertiesOnce(paperId);
            SetFirstScanToOneSignal();
            return true;
        }

        public async Task SetFirstScanPropertiesOnce(int paperID)
        {
            if (_getBool(SettingsConstant.cFirstScanDoneKey, SettingsConstant.defaultFirstScanDoneValue))
            {
                return;
            }
            // The flag is stored before the server call, so a failed or throwing call is never
            // repeated on a later scan.
            await _settings.SetPropertyFromBoolAsync(SettingsConstant.cFirstScanDoneKey, true);
            await _settings.SetPropertyFromIntAsync(SettingsConstant.cFirstScanPaperIDKey, paperID);
            try
            {
                await _userProfileService.SetFirstScanCRMAsync(new FirstScanDTO() { PaperId = paperID });
            }
            catch (Exception)
            {
            }
        }

        public async Task<IEnumerable<ExternalCalendarDTO>> ListOfExternalCalendars(CancellationToken token = default(CancellationToken))
        {
            var calendars = await _containerService.Resolve<IMobilePlatformHandler>().ImportExternalCalendars(token);
            // A null answer from the platform is passed on as null. Otherwise the list is built
            // once here.
            return calendars?.Select(p => new ExternalCalendarDTO() { Title = p.Title, AccountName = p.AccountName, MobileCalendarId = p.MobileCalendarId }).ToList();
        }

        public async Task<bool> SetCurrentExternalCalendar(ExternalCalendarDTO externalcalendar)
        {
            // A null calendar or an empty id returns false, and nothing is stored.
            if (string.IsNullOrEmpty(externalcalendar?.MobileCalendarId))
            {
                return false;
            }
            // The && stops at the first failed write, so the keys after it keep their previous
            // values.
            return await _settings.SetPropertyFromStringAsync(SettingsConstant.cExternalCalendarIdKey, externalcalendar.MobileCalendarId)
                && await _settings.SetPropertyFromStringAsync(SettingsConstant.cExternalCalendarNameKey, externalcalendar.Title ?? "")
                && await _settings.SetPropertyFromStringAsync(SettingsConstant.cExternalCalendarAccountNameKey, externalcalendar.AccountName ?? "");
        }

        public async Task ResetCurrentExternalCalendar()
        {
            await _settings.SetPropertyFromStringAsync(SettingsConstant.cExternalCalendarIdKey, SettingsConstant.defaultExternalCalendarIdValue);
            await _settings.SetPropertyFromStringAsync(SettingsConstant.cExternalCalendarNameKey, SettingsConstant.defaultExternalCalendarNameValue);
            await _settings.SetPropertyFromStringAsync(SettingsConstant.cExternalCalendarAccountNameKey, SettingsConstant.defaultExternalCalendarAccountNameValue);
        }

        public async Task<ExternalCalendarDTO> GetCurrentExternalCalendar()
        {
            var id = await _settings.GetPropertyToStringAsync(SettingsConstant.cExternalCalendarIdKey);
            // With no id stored there is no current calendar, even if a name is still stored.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            return new ExternalCalendarDTO()
            {
                MobileCalendarId = id,
                Title = await _settings.GetPropertyToStringAsync(SettingsConstant.cExternalCalendarNameKey),
                AccountName = await _settings.GetPropertyToStringAsync(SettingsConstant.cExternalCalendarAccountNameKey)
            };
        }

        public void SendNewUserToOneSignal()
        {
            var oneSignal = _containerService.Resolve<IOneSignalService>(IfUnresolved.ReturnDefault);
            oneSignal?.Registration(_httpClientAccount.UserID, _httpClientAccount.UserName);
            oneSignal?.SetNewUser(true);
        }

        public void SetFirstScanToOneSignal()
        {
            // Keys that were never stored are sent with their defaults.
            _containerService.Resolve<IOneSignalService>(IfUnresolved.ReturnDefault)?.SetFirstScan(
                _getString(SettingsConstant.cFirstScanCategoryKey, SettingsConstant.defaultFirstScanCategoryValue),
                _getString(SettingsConstant.cFirstScanProductTypeKey, SettingsConstant.defaultFirstScanProductTypeValue),
                _getString(SettingsConstant.cFirstScanBrandKey, SettingsConstant.defaultFirstScanBrandValue));
        }

        // Like SharedTranslationService, the getters and setters block on the settings store
        // through Task.Run so they never wait on the caller's synchronization context.
        private bool _getBool(string key, bool defaultvalue) => Task.Run(async () => await _settings.GetPropertyToBoolAsync(key)).Result ?? defaultvalue;
        private int _getInt(string key, int defaultvalue) => Task.Run(async () => await _settings.GetPropertyToIntAsync(key)).Result ?? defaultvalue;
        private string _getString(string key, string defaultvalue) => Task.Run(async () => await _settings.GetPropertyToStringAsync(key)).Result ?? defaultvalue;

        /// <summary>
        /// The device action is optional. Without it only the local setting is written. Like the
        /// getters, this blocks until done.
        /// </summary>
        private void _setBool(string key, bool value, Action<sync_shared.Domain.Models.DeviceSetting> device = null)
        {
            Task.Run(async () =>
            {
                await _settings.SetPropertyFromBoolAsync(key, value);
                if (device != null)
                {
                    await _UpdateDevice(device);
                }
            }).Wait();
        }

        /// <summary>
        /// The device record mirrors the settings it has a field for.
        /// </summary>
        private async Task _UpdateDevice(Action<sync_shared.Domain.Models.DeviceSetting> change)
        {
            var device = await _settings.GetCurrentDeviceSetting();
            // Without a device record the change is not applied anywhere but locally.
            if (device != null)
            {
                change(device);
                await _settings.UpdateDeviceSettingsAsync(device.Id, device);
            }
        }
    }
}
