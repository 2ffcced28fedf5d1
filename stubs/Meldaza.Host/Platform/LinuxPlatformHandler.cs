// Stand-in for the Android head's AndroidPlatformHandler (IMobilePlatformHandler): secure storage is
// one JSON file under the device folder, versions come from this process, notifications go to the
// notification manager stand-in. Every member finishes synchronously (callers block on .Result).
using System.Globalization;
using System.Text.Json;
using DryIoc;
using Meldaza.Domain.Notification;
using mobile_handler.Domain.Models;
using mobile_handler.Domain.Models.Attributes;
using mobile_handler.Domain.Platform.Handlers;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using Xamarin.Forms;

namespace Meldaza.Host.Platform
{
    public class LinuxPlatformHandler : IMobilePlatformHandler
    {
        // The date the callers take for "never set".
        private static readonly DateTime NotSet = DateTime.Parse("01/01/2000", CultureInfo.InvariantCulture);
        // A blank page image, for the demo pages whose Android assets are not in the repo.
        private static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        private readonly IContainer _container;
        private readonly string _folder;
        private readonly string _storeFile;
        private readonly Dictionary<string, string> _store;

        public LinuxPlatformHandler(IContainer container, string folder)
        {
            _container = container;
            _folder = folder;
            _storeFile = Path.Combine(folder, "securestorage.json");
            _store = File.Exists(_storeFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_storeFile)) : new Dictionary<string, string>();
        }

        private string Get(string key)
        {
            lock (_store) return _store.TryGetValue(key, out var value) ? value : null;
        }

        private void Set(string key, string value)
        {
            lock (_store)
            {
                if (value == null) _store.Remove(key); else _store[key] = value;
                File.WriteAllText(_storeFile + ".tmp", JsonSerializer.Serialize(_store));
                File.Move(_storeFile + ".tmp", _storeFile, true);
            }
        }

        private string GetOrCreateId(string key)
        {
            var id = Get(key);
            if (id == null) Set(key, id = Guid.NewGuid().ToString());
            return id;
        }

        private Task<DateTime> GetDate(string key) =>
            Task.FromResult(Get(key) is string date ? DateTime.Parse(date, CultureInfo.InvariantCulture) : NotSet);

        private Task SetDate(string key)
        {
            Set(key, DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            return Task.CompletedTask;
        }

        public Task<MobileVersion> GetMobileVersion(CancellationToken token = default) => Task.FromResult(new MobileVersion
        {
            AppVersion = typeof(App).Assembly.GetName().Version?.ToString(),
            AppDeviceUUID = GetOrCreateId("device-uuid"),
            // What the server knows the app by.
            AppPlateform = Device.Android,
            AppOsVersion = Environment.OSVersion.VersionString,
            AppLocale = CultureInfo.CurrentUICulture.Name,
            AppBrand = "Linux",
            AppModel = Environment.MachineName,
            AppScreenSize = $"{Device.Info.ScaledScreenSize.Width}x{Device.Info.ScaledScreenSize.Height}"
        });

        public Task<MobileVersion> GetMobileCompleteVersion(CancellationToken token = default) => GetMobileVersion(token);

        public bool IsInternetConnected(CancellationToken token = default) => true;

        public Task SwitchWifiOnly(bool wifionly, CancellationToken token = default)
        {
            Set("wifi-only", wifionly.ToString());
            return Task.CompletedTask;
        }

        public Task SaveAuthTokensToSecureStorage(AuthSecureTokens authtokens, CancellationToken token = default)
        {
            Set("auth-tokens", JsonSerializer.Serialize(authtokens));
            return Task.CompletedTask;
        }

        public Task<AuthSecureTokens> RestoreAuthTokensFromSecureStorage(CancellationToken token = default) =>
            Task.FromResult(Get("auth-tokens") is string json ? JsonSerializer.Deserialize<AuthSecureTokens>(json) : null);

        public Task RemoveAuthTokensFromSecureStorage(CancellationToken token = default)
        {
            Set("auth-tokens", null);
            return Task.CompletedTask;
        }

        public Task SetLanguageToSecureStorage(string language, CancellationToken token = default)
        {
            Set("language", language);
            return Task.CompletedTask;
        }

        public Task<string> GetLanguageFromSecureStorage(CancellationToken token = default) => Task.FromResult(Get("language"));

        public Task SaveCguVersionToSecureStorage(int? cguVersion)
        {
            Set("cgu-version", cguVersion?.ToString(CultureInfo.InvariantCulture));
            return Task.CompletedTask;
        }

        public Task<int> GetCguVersionFromSecureStorage() => Task.FromResult(int.TryParse(Get("cgu-version"), out var version) ? version : 0);

        public Task<string> GetMixPanelDistinctId(CancellationToken token = default) => Task.FromResult(GetOrCreateId("mixpanel-id"));

        public Task<DateTime> GetFirstLaunchDate() => GetDate("first-launch");
        public Task SetFirstLaunchDate() => SetDate("first-launch");
        public Task<DateTime> GetMigrationPopUpDate() => GetDate("migration-popup");
        public Task SetMigrationPopUpDate() => SetDate("migration-popup");
        public Task<DateTime> GetQuizPopUpDate() => GetDate("quiz-popup");
        public Task SetQuizPopUpDate() => SetDate("quiz-popup");

        // No files of an older version of the app exist on this device.
        public Task<bool> OldFileDeletion() => Task.FromResult(false);
        public bool IsAppMigrated() => false;

        // The device's own calendars: <device>/device-calendar.json {"Calendars":[...],"Events":[...]}, when there.
        private sealed class DeviceCalendar
        {
            public List<MobileCalendar> Calendars { get; set; } = new();
            public List<MobileCalendarEvent> Events { get; set; } = new();
        }

        private DeviceCalendar ReadCalendar()
        {
            var file = Path.Combine(_folder, "device-calendar.json");
            return File.Exists(file) ? JsonSerializer.Deserialize<DeviceCalendar>(File.ReadAllText(file)) : new DeviceCalendar();
        }

        public Task<bool> RequestPermissionExternalCalendars(CancellationToken token = default) => Task.FromResult(true);
        public Task<bool> GetPermissionExternalCalendarStatus() => Task.FromResult(true);
        public Task<IEnumerable<MobileCalendar>> ImportExternalCalendars(CancellationToken token = default) => Task.FromResult<IEnumerable<MobileCalendar>>(ReadCalendar().Calendars);

        public Task<IEnumerable<MobileCalendarEvent>> ImportExternalEvents(string calendarid, DateTimeOffset startDate, DateTimeOffset endDate, CancellationToken token = default) =>
            Task.FromResult<IEnumerable<MobileCalendarEvent>>(ReadCalendar().Events
                .Where(e => e.MobileCalendarId == calendarid && e.EndDate >= startDate && e.StartDate <= endDate).ToList());

        public Task<bool> AddNotification(string title, string message, string alertid, MobileLocalNotificationType type, DateTimeOffset alarmdate, int delayminutes, bool sound, CancellationToken token = default) =>
            _container.Resolve<INotificationManager>().AddNotification(new LocalNotification
            {
                // The key a tap hands back to the app, which looks its item up by it (the alert id).
                Id = alertid,
                Title = title,
                Message = message,
                AlertId = alertid,
                Type = (LocalNotificationType)(int)type,
                AlarmDate = alarmdate.AddMinutes(-delayminutes),
                AlertSound = sound
            });

        public Task<bool> RemoveNotification(string alertid, CancellationToken token = default) =>
            _container.Resolve<INotificationManager>().RemoveNotification(alertid);

        public byte[] GetByteOfRessourceFile(string fileName)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            return File.Exists(file) ? File.ReadAllBytes(file) : BlankPng;
        }

        public Task OpenUrlAsync(string url)
        {
            File.AppendAllText(Path.Combine(_folder, "opened-urls.txt"), url + "\n");
            Console.WriteLine("[device] open " + url);
            return Task.CompletedTask;
        }
    }
}
