/*
 * Stores app settings as key/value rows through ISettingService and keeps them in step with a
 * per-device DeviceSetting record held by IDeviceSettingService. A tag in the key, "$I_", "$B_",
 * "$S_" or "$F_", marks its type. Each typed getter or setter acts only when the key contains its
 * tag; reads convert the stored value, and writes store a string, updating an existing row or
 * adding a new one. The device record is found through the UUID saved under "$S_AppDeviceUUID",
 * which InitSettingsPlateformAndDevices writes on first run, so GetCurrentDeviceSetting and the
 * methods built on it give null or false until then.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Domain.Plateform;
using main_shared.Services;
using mobile_handler.Domain.Models;
using mobile_handler.Domain.Platform.Handlers;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Services;

namespace main_shared.Platform
{
    public class SettingsPlatformService : ISettingsPlatformService
    {
        private readonly IContainer _containerService;
        private readonly ISettingService _settingService;
        private readonly IDeviceSettingService _deviceSettingService;

        /// <summary>
        /// Both services are resolved once here, so they must be registered in the container before
        /// this class is built. The platform handler is resolved later, on each version call.
        /// </summary>
        public SettingsPlatformService(IContainer containerService)
        {
            _containerService = containerService;

            _settingService = _containerService.Resolve<ISettingService>();
            _deviceSettingService = _containerService.Resolve<IDeviceSettingService>();
        }

        #region Réccuperer  / Setters
        /// <summary>
        /// The tag is tested with Contains, so it may sit anywhere in the key. Returns null both
        /// for a key without "$I_" and for a missing row. A stored value that Convert cannot turn
        /// into an int throws, and nothing here catches it.
        /// </summary>
        public async Task<int?> GetPropertyToIntAsync(string key)
        {
            if (!key.Contains("$I_"))
            {
                return null;
            }
            else
            {
                Setting setting = await _settingService.GetByIdAsync(key);
                if (setting != null)
                {
                    return Convert.ToInt32(setting.KeyValue);
                }
            }
            return null;
        }

        /// <summary>
        /// Convert.ToBoolean accepts "True" and "False" in any letter case, which covers the form
        /// the bool setter writes.
        /// </summary>
        public async Task<bool?> GetPropertyToBoolAsync(string key)
        {

            if (!key.Contains("$B_"))
            {
                return null;
            }
            else
            {
                Setting setting = await _settingService.GetByIdAsync(key);
                if (setting != null)
                {
                    return Convert.ToBoolean(setting.KeyValue);
                }
            }

            return null;
        }

        public async Task<string> GetPropertyToStringAsync(string key)
        {
            if (!key.Contains("$S_"))
            {
                return null;
            }
            else
            {
                Setting setting = await _settingService.GetByIdAsync(key);
                if (setting != null)
                {
                    return Convert.ToString(setting.KeyValue); ;
                }
            }
            return null;
        }

        public async Task<float?> GetPropertyToFloatAsync(string key)
        {
            if (!key.Contains("$F_"))
            {
                return null;
            }
            else
            {
                Setting setting = await _settingService.GetByIdAsync(key);
                if (setting != null)
                {
                    return (float)Convert.ToDouble(setting.KeyValue);
                }
            }

            return null;
        }

        /// <summary>
        /// Checks only that a row exists and applies no type tag, so it works for keys of every
        /// type.
        /// </summary>
        public async Task<bool> IsPropertyExitsAsync(string key)
        {
            var res = await _settingService.GetByIdAsync(key);
            return (res != null);
        }

        /// <summary>
        /// Reads the row first to choose between update and add. Returns false only when the key
        /// lacks "$B_"; a store failure is not turned into false. A true value is stored as "True".
        /// </summary>
        public async Task<bool> SetPropertyFromBoolAsync(string key, bool value)
        {
            if (!key.Contains("$B_"))
            {
                return false;
            }
            else
            {
                Setting dsetting = await _settingService.GetByIdAsync(key);
                string v = Convert.ToString(value);

                if (dsetting != null)
                {
                    await _settingService.UpdateAsync(key, v);
                }
                else
                {
                    await _settingService.AddAsync(key, v);
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the same read-then-update-or-add pattern as SetPropertyFromBoolAsync, for keys
        /// tagged "$S_".
        /// </summary>
        public async Task<bool> SetPropertyFromStringAsync(string key, string value)
        {
            if (!key.Contains("$S_"))
            {
                return false;
            }
            else
            {
                Setting dsetting = await _settingService.GetByIdAsync(key);
                string v = Convert.ToString(value);

                if (dsetting != null)
                {
                    await _settingService.UpdateAsync(key, v);
                }
                else
                {
                    await _settingService.AddAsync(key, v);
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the same pattern for "$I_" keys; the int is stored as its decimal text.
        /// </summary>
        public async Task<bool> SetPropertyFromIntAsync(string key, int value)
        {
            if (!key.Contains("$I_"))
            {
                return false;
            }
            else
            {
                Setting dsetting = await _settingService.GetByIdAsync(key);
                string v = Convert.ToString(value);

                if (dsetting != null)
                {
                    await _settingService.UpdateAsync(key, v);
                }
                else
                {
                    await _settingService.AddAsync(key, v);
                }
            }

            return true;
        }

        /// <summary>
        /// The float is stored in current-culture text form; GetPropertyToFloatAsync must read it
        /// back under the same culture.
        /// </summary>
        public async Task<bool> SetPropertyFromFloatAsync(string key, float value)
        {
            if (!key.Contains("$F_"))
            {
                return false;
            }
            else
            {
                Setting dsetting = await _settingService.GetByIdAsync(key);
                string v = Convert.ToString(value);

                if (dsetting != null)
                {
                    await _settingService.UpdateAsync(key, v);
                }
                else
                {
                    await _settingService.AddAsync(key, v);
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Blocks on the handler's task with .Result, waiting synchronously on the caller's thread;
        /// a failure surfaces wrapped in an AggregateException.
        /// </summary>
        public MobileVersion GetMobileCompleteVersion()
        {
            var _mobilePlatformHandler = _containerService.Resolve<IMobilePlatformHandler>();
            return _mobilePlatformHandler.GetMobileCompleteVersion().Result;
        }

        public MobileVersion GetMobileVersion()
        {
            var _mobilePlatformHandler = _containerService.Resolve<IMobilePlatformHandler>();
            return _mobilePlatformHandler.GetMobileVersion().Result;
        }

        /// <summary>
        /// Builds a new record from fixed defaults plus the identity fields of the current device;
        /// nothing is saved here. Its reminder hour and minute, 18 and 0, become 18 * 60 + 0 = 1080
        /// when stored under "$I_RemindMeToScanHourMinutes".
        /// </summary>
        public DeviceSetting GetDefaultDeviceSetting()
        {
            var avs = GetMobileVersion();
            DeviceSetting setting = new DeviceSetting();

            setting.IsWifiSynchronizationEnabled = false;
            setting.IsNotificationEnabled = true;
            setting.IsSoundEnabled = true;
            setting.SnoozeMinutes = 0;
            setting.IsGeolocationEnabled = true;
            setting.IsNotesClassifiedByColor = true;
            setting.IsCardsClassifiedByColor = true;
            setting.IsFlashCardsClassifiedByColor = true;
            setting.IsCalendarEnabled = false;
            setting.IsScanReminderEnabled = false;
            setting.ScanReminderDay = 127;
            setting.ScanReminderHour = 18;
            setting.ScanReminderMinute = 0;
            setting.Plateform = avs.AppPlateform;
            setting.OsVersion = avs.AppOsVersion;
            setting.Brand = avs.AppBrand;
            setting.Model = avs.AppModel;
            setting.DeviceUUID = avs.AppDeviceUUID;
            setting.Locale = avs.AppLocale;
            setting.MeldazaVersion = avs.AppVersion;
            setting.ScreenSize = avs.AppScreenSize;
            setting.NoteRevisionTerms = null;
            setting.CardRevisionTerms = null;

            return setting;
        }

        public async Task<DeviceSetting> GetCurrentDeviceSetting()
        {
            GetMobileVersion();

            // Returns null when no UUID has been stored yet or when no device record matches it.
            // The lookup by device id is synchronous.
            Setting uuid = await _settingService.GetByIdAsync("$S_AppDeviceUUID");
            if (uuid == null)
            {
                return null;
            }
            var device = _deviceSettingService.GetByDeviceId(uuid.KeyValue);
            if (device == null)
            {
                return null;
            }
            return device;
        }

        public async Task UpdateDeviceSettingsAsync(string deviceid, DeviceSetting deviceSetting)
        {
            // must be an update
            await _deviceSettingService.UpdateAsync(deviceid, deviceSetting);
        }

        /// <summary>
        /// Does nothing and returns false unless a current device exists and all three terms are
        /// non-empty. The terms go into three string settings and, joined with commas, into the
        /// device record. A term containing a comma would make the joined string split into more
        /// than three parts, and SynchronisePlateformSettingsWithDeviceSettingsAsync skips such a
        /// string.
        /// </summary>
        public async Task<bool> UpdateNoteTerms(string notrevised, string onrevised, string revised)
        {
            DeviceSetting dsetting = await GetCurrentDeviceSetting();
            if ((dsetting != null) && (!string.IsNullOrEmpty(notrevised)) && (!string.IsNullOrEmpty(onrevised)) && (!string.IsNullOrEmpty(revised)))
            {
                await SetPropertyFromStringAsync("$S_NoteNotRevised", notrevised);
                await SetPropertyFromStringAsync("$S_NoteOnRevised", onrevised);
                await SetPropertyFromStringAsync("$S_NoteRevised", revised);
                dsetting.NoteRevisionTerms = notrevised + "," + onrevised + "," + revised;
                await _deviceSettingService.UpdateAsync(dsetting.Id, dsetting);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same flow as UpdateNoteTerms, for the card keys and CardRevisionTerms.
        /// </summary>
        public async Task<bool> UpdateCardTerms(string notrevised, string onrevised, string revised)
        {
            DeviceSetting dsetting = await GetCurrentDeviceSetting();
            if ((dsetting != null) && (!string.IsNullOrEmpty(notrevised)) && (!string.IsNullOrEmpty(onrevised)) && (!string.IsNullOrEmpty(revised)))
            {
                await SetPropertyFromStringAsync("$S_CardNotRevised", notrevised);
                await SetPropertyFromStringAsync("$S_CardOnRevised", onrevised);
                await SetPropertyFromStringAsync("$S_CardRevised", revised);
                dsetting.CardRevisionTerms = notrevised + "," + onrevised + "," + revised;
                await _deviceSettingService.UpdateAsync(dsetting.Id, dsetting);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the settings were written for the first time. On any later run it
        /// resets the two HWR date settings and returns false.
        /// </summary>
        public async Task<bool> InitSettingsPlateformAndDevices()
        {
            MobileVersion avs = GetMobileVersion();
            DeviceSetting dsettings = GetDefaultDeviceSetting();

            int Hours = 0;
            // Hours is 0, so Sign is 1 and the TimeSpan below is zero hours, zero minutes and one
            // second.
            int Sign = 1 - Hours * 60;
            TimeSpan offset = new TimeSpan(0, Hours, Sign);
            var connectivity = _containerService.Resolve<http_shared.Domain.Services.IHttpClientIdentity>();
            try
            {
                // The table sync runs only when online, and any exception it raises is swallowed
                // so that setup goes on offline with the local data.
                if (connectivity.IsConnectedToInternet())
                {
                    await _deviceSettingService.SyncTableAsync(50, offset);
                }
            }
            catch (Exception)
            {
            }

            // With a known UUID, an existing record wins over the defaults; if none exists, the
            // defaults are saved as the new record. With an empty UUID the defaults are used but
            // nothing is saved.
            if (!string.IsNullOrEmpty(avs.AppDeviceUUID))
            {
                var uuidSetting = _deviceSettingService.GetByDeviceId(avs.AppDeviceUUID);
                if (uuidSetting == null)
                {
                    await _deviceSettingService.AddAsync(dsettings);
                }
                else
                {
                    dsettings = uuidSetting;
                }
            }

            // Settings count as initialised only when both the UUID key and the version key exist.
            // Both are written late in the branch below, so a run that stops before them repeats
            // the full write next time.
            bool e1 = await IsPropertyExitsAsync("$S_AppDeviceUUID");
            if (e1)
            {
                e1 = await IsPropertyExitsAsync("$S_AppVersion");
            }

            if (!e1) // Save settings to database
            {

                await SetPropertyFromBoolAsync("$B_RestrictToWifiOnlyActive", dsettings.IsWifiSynchronizationEnabled);
                // $B_cReminderPopupActive takes the scan reminder flag, the same value that
                // $B_RemindMeToScanActive gets below.
                await SetPropertyFromBoolAsync("$B_cReminderPopupActive", dsettings.IsScanReminderEnabled);
                await SetPropertyFromBoolAsync("$B_SoundAlertsActive", dsettings.IsSoundEnabled);
                await SetPropertyFromIntAsync("$I_DurationBeforeAlertMinutes", dsettings.SnoozeMinutes);
                await SetPropertyFromBoolAsync("$B_GeoLocalisationActive", dsettings.IsGeolocationEnabled);
                await SetPropertyFromBoolAsync("$B_NotesClassificationActive", dsettings.IsNotesClassifiedByColor);
                await SetPropertyFromBoolAsync("$B_CardsClassificationActive", dsettings.IsCardsClassifiedByColor);
                await SetPropertyFromBoolAsync("$B_FlashcardsClassificationActive", dsettings.IsFlashCardsClassifiedByColor);
                await SetPropertyFromBoolAsync("$B_SyncCalendarActive", dsettings.IsCalendarEnabled);
                await SetPropertyFromBoolAsync("$B_RemindMeToScanActive", dsettings.IsScanReminderEnabled);
                await SetPropertyFromIntAsync("$I_RemindMeToScanDays", dsettings.ScanReminderDay);
                await SetPropertyFromIntAsync("$I_RemindMeToScanHourMinutes", dsettings.ScanReminderHour * 60 + dsettings.ScanReminderMinute);

                // Device settings
                await SetPropertyFromStringAsync("$S_AppVersion", avs.AppVersion);
                await SetPropertyFromStringAsync("$S_AppDeviceUUID", avs.AppDeviceUUID);
                await SetPropertyFromStringAsync("$S_AppPlateform", avs.AppPlateform);
                await SetPropertyFromStringAsync("$S_AppOsVersion", avs.AppOsVersion);
                await SetPropertyFromStringAsync("$S_AppBrand", avs.AppBrand);
                await SetPropertyFromStringAsync("$S_AppModel", avs.AppModel);
                await SetPropertyFromStringAsync("$S_AppScreenSize", avs.AppScreenSize);
                await SetPropertyFromStringAsync("$S_AppLocale", avs.AppLocale);

                return true;
            }
            else
            {
                // On each later run these two string settings are reset to the same fixed
                // timestamp text.
                await SetPropertyFromStringAsync("$S_HWRLastNoteTitleDate", "01/01/2000 00:00:00 +00:00");
                await SetPropertyFromStringAsync("$S_HWRLastNoteFolderTitleDate", "01/01/2000 00:00:00 +00:00");
            }

            return false;
        }


        /// <summary>
        /// Copies the current device record into the typed settings and returns false if there is
        /// none. Some keys get fixed values instead of the record's: popup on, calendar and scan
        /// reminder off, alert delay 0.
        /// </summary>
        public async Task<bool> SynchronisePlateformSettingsWithDeviceSettingsAsync()
        {
            DeviceSetting dsettings = await GetCurrentDeviceSetting();
            if (dsettings == null)
            {
                return false;
            }

            // Application settings
            // initialize ALL device settings parameters
            await SetPropertyFromBoolAsync("$B_RestrictToWifiOnlyActive", dsettings.IsWifiSynchronizationEnabled);
            await SetPropertyFromBoolAsync("$B_cReminderPopupActive", true);

            await SetPropertyFromBoolAsync("$B_SoundAlertsActive", dsettings.IsSoundEnabled);

            await SetPropertyFromBoolAsync("$B_GeoLocalisationActive", dsettings.IsGeolocationEnabled);
            await SetPropertyFromBoolAsync("$B_NotesClassificationActive", dsettings.IsNotesClassifiedByColor);

            await SetPropertyFromBoolAsync("$B_CardsClassificationActive", dsettings.IsCardsClassifiedByColor);
            await SetPropertyFromBoolAsync("$B_FlashcardsClassificationActive", dsettings.IsFlashCardsClassifiedByColor);

            await SetPropertyFromBoolAsync("$B_SyncCalendarActive", false);

            await SetPropertyFromBoolAsync("$B_RemindMeToScanActive", false);

            await SetPropertyFromIntAsync("$I_DurationBeforeAlertMinutes", 0);

            await SetPropertyFromIntAsync("$I_RemindMeToScanDays", dsettings.ScanReminderDay);
            int m = dsettings.ScanReminderHour * 60 + dsettings.ScanReminderMinute;
            await SetPropertyFromIntAsync("$I_RemindMeToScanHourMinutes", m);

            // Revision terms are restored only when the stored string splits into exactly three
            // comma-separated parts, taken in the order NotRevised, OnRevised, Revised. Otherwise
            // the existing term settings are left as they are.
            if (!String.IsNullOrEmpty(dsettings.NoteRevisionTerms))
            {
                string[] terms;
                terms = dsettings.NoteRevisionTerms.Split(',');
                if (terms.Count() == 3)
                {
                    await SetPropertyFromStringAsync("$S_NoteNotRevised", terms[0]);
                    await SetPropertyFromStringAsync("$S_NoteOnRevised", terms[1]);
                    await SetPropertyFromStringAsync("$S_NoteRevised", terms[2]);
                }
            }

            if (!String.IsNullOrEmpty(dsettings.CardRevisionTerms))
            {
                string[] terms;
                terms = dsettings.CardRevisionTerms.Split(',');
                if (terms.Count() == 3)
                {
                    await SetPropertyFromStringAsync("$S_CardNotRevised", terms[0]);
                    await SetPropertyFromStringAsync("$S_CardOnRevised", terms[1]);
                    await SetPropertyFromStringAsync("$S_CardRevised", terms[2]);
                }
            }
            return true;
        }

        /// <summary>
        /// Refreshes screen size, app version and OS version on the stored record for this device.
        /// If no record exists nothing is written, and every exception is swallowed, including one
        /// raised while reading the version.
        /// </summary>
        public async Task UpdateDeviceSettingsVersions()
        {
            try
            {
                var cds = await GetCurrentDeviceSetting();
                var avs = GetMobileVersion();
                if (cds != null)
                {
                    cds.ScreenSize = avs.AppScreenSize;
                    cds.MeldazaVersion = avs.AppVersion;
                    cds.OsVersion = avs.AppOsVersion;
                    await UpdateDeviceSettingsAsync(cds.Id, cds);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
