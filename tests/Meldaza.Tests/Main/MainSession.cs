using System.Text;
using DryIoc;
using http_shared.Domain.Services;
using main_shared.Services;
using mixpanel_shared.Domain.Services;
using mixpanel_shared.Services;
using mobile_handler.Domain.Models;
using mobile_handler.Domain.Models.Attributes;
using mobile_handler.Domain.Platform.Handlers;
using mobile_handler.Domain.Services.Handlers;

namespace Meldaza.Tests.Main
{
    /// <summary>
    /// A signed-in user, offline, with a fresh database: the platform handlers the host registers,
    /// SharedIOCContainerService's RegisterServicesBeforeAuthentification, the account client
    /// given the user's tokens, then its RegisterServicesAfterAuthentification.
    /// </summary>
    public sealed class MainSession : IDisposable
    {
        public readonly SharedIOCContainerService Ioc = new SharedIOCContainerService();
        public readonly Device Platform = new Device();
        /// <summary>
        /// The "N" format gives 32 hex characters with no hyphens. The same id goes into the token,
        /// the database file name and the search index file name.
        /// </summary>
        public readonly string UserId = Guid.NewGuid().ToString("N");
        public readonly string DbPath;
        public IContainer Container => Ioc.PlatformContainer;

        /// <summary>
        /// Construction blocks on the async registrations because a constructor cannot await.
        /// </summary>
        public MainSession()
        {
            Container.RegisterInstance<IMobilePlatformHandler>(Platform);
            Container.RegisterInstance<IAppFormsViewHandler>(new FormsView());
            Container.RegisterInstance<IAnalyticService>(new AnalyticService(Platform));
            Ioc.RegisterServicesBeforeAuthentification().GetAwaiter().GetResult();
            var account = Container.Resolve<IHttpClientAccount>();
            // The token's middle part carries the user id as its "sub" claim in base64url form: no
            // padding, with '-' and '_' in place of '+' and '/'. The 42-byte JSON encodes to 56
            // characters, so no padding is trimmed for this length.
            string payload = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"sub\":\"" + UserId + "\"}")).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            account.UpdateAccountTokens("user@example.org", "e30." + payload + ".sig", "refresh", "meldaza", false);

            // The user id in the file name gives each session its own database.
            DbPath = Path.Combine(Path.GetTempPath(), $"MELDAZA-v5-{UserId}.db");
            Ioc.RegisterServicesAfterAuthentification("user@example.org", DbPath).GetAwaiter().GetResult();
        }

        public T Get<T>() => Container.Resolve<T>();

        public void Dispose()
        {
            // The container is static in the code under test, so the after-authentication
            // registrations must be undone before the next session registers them again.
            Ioc.UnRegisterServicesAfterDisconnected();
        }

        /// <summary>
        /// The phone: offline, and it keeps the local notifications it is asked to schedule.
        /// </summary>
        public sealed class Device : IMobilePlatformHandler
        {
            /// <summary>
            /// Each scheduled notification is kept with its id, type and date so tests can assert
            /// on it. RemoveNotification takes entries out again.
            /// </summary>
            public readonly List<(string Id, MobileLocalNotificationType Type, DateTimeOffset Date)> Notifications = new();
            private static readonly MobileVersion Version = new MobileVersion { AppVersion = "1.0", AppDeviceUUID = "device-1", AppPlateform = "linux", AppOsVersion = "1", AppLocale = "en", AppBrand = "pc", AppModel = "pc", AppScreenSize = "1x1" };

            public Task<MobileVersion> GetMobileCompleteVersion(CancellationToken token = default) => Task.FromResult(Version);
            public Task<MobileVersion> GetMobileVersion(CancellationToken token = default) => Task.FromResult(Version);
            /// <summary>
            /// Always offline, so no service call reaches a server.
            /// </summary>
            public bool IsInternetConnected(CancellationToken token = default) => false;
            public Task<bool> AddNotification(string title, string message, string alertid, MobileLocalNotificationType type, DateTimeOffset alarmdate, int delayminutes, bool sound, CancellationToken token = default)
            {
                // The delay and sound arguments are ignored. Only id, type and date are kept.
                Notifications.Add((alertid, type, alarmdate));
                return Task.FromResult(true);
            }
            /// <summary>
            /// Returns true only if at least one entry with that id was removed.
            /// </summary>
            public Task<bool> RemoveNotification(string alertid, CancellationToken token = default) => Task.FromResult(Notifications.RemoveAll(n => n.Id == alertid) > 0);
            public Task<string> GetMixPanelDistinctId(CancellationToken token = default) => Task.FromResult("device-1");
            public Task SwitchWifiOnly(bool wifionly, CancellationToken token = default) => Task.CompletedTask;
            public Task SaveAuthTokensToSecureStorage(AuthSecureTokens authtokens, CancellationToken token = default) => Task.CompletedTask;
            public Task SetLanguageToSecureStorage(string language, CancellationToken token = default) => Task.CompletedTask;
            public Task<string> GetLanguageFromSecureStorage(CancellationToken token = default) => Task.FromResult("en");
            /// <summary>
            /// Null means no saved tokens to restore.
            /// </summary>
            public Task<AuthSecureTokens> RestoreAuthTokensFromSecureStorage(CancellationToken token = default) => Task.FromResult<AuthSecureTokens>(null);
            public Task RemoveAuthTokensFromSecureStorage(CancellationToken token = default) => Task.CompletedTask;
            public Task<bool> RequestPermissionExternalCalendars(CancellationToken token = default) => Task.FromResult(false);
            public Task<bool> GetPermissionExternalCalendarStatus() => Task.FromResult(false);
            public Task<IEnumerable<MobileCalendar>> ImportExternalCalendars(CancellationToken token = default) => Task.FromResult(Enumerable.Empty<MobileCalendar>());
            public Task<IEnumerable<MobileCalendarEvent>> ImportExternalEvents(string calendarid, DateTimeOffset startDate, DateTimeOffset endDate, CancellationToken token = default) => Task.FromResult(Enumerable.Empty<MobileCalendarEvent>());
            public Task SaveCguVersionToSecureStorage(int? cguVersion) => Task.CompletedTask;
            public Task<int> GetCguVersionFromSecureStorage() => Task.FromResult(30);
            public Task<bool> OldFileDeletion() => Task.FromResult(true);
            public bool IsAppMigrated() => true;
            public Task<DateTime> GetMigrationPopUpDate() => Task.FromResult(DateTime.MinValue);
            public Task SetMigrationPopUpDate() => Task.CompletedTask;
            public Task<DateTime> GetQuizPopUpDate() => Task.FromResult(DateTime.MinValue);
            public Task SetQuizPopUpDate() => Task.CompletedTask;
            public Task SetFirstLaunchDate() => Task.CompletedTask;
            public Task<DateTime> GetFirstLaunchDate() => Task.FromResult(DateTime.MinValue);
            public byte[] GetByteOfRessourceFile(string fileName) => Array.Empty<byte>();
            public Task OpenUrlAsync(string url) => Task.CompletedTask;
        }

        /// <summary>
        /// UI callbacks do nothing. FinalizeAfterAuthentification reports success so sign-in can
        /// finish.
        /// </summary>
        private sealed class FormsView : IAppFormsViewHandler
        {
            public Task UserDisconnected(bool disconnected, CancellationToken token = default) => Task.CompletedTask;
            public Task ScanPagesReadyInDataStore(MobileHomeItemType itemType, CancellationToken token = default) => Task.CompletedTask;
            public Task ClickOnNotification(MobileLocalNotificationType type, string notificationId, CancellationToken token = default, bool pushEvent = false) => Task.CompletedTask;
            public Task<bool> FinalizeAfterAuthentification(CancellationToken token = default) => Task.FromResult(true);
            public Task ReSyncViewModelNotifier() => Task.CompletedTask;
        }
    }
}
