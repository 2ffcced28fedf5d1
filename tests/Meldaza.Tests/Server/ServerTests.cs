using System.Reflection;
using System.Text.RegularExpressions;
using DryIoc;
using Microsoft.AspNetCore.Builder;
using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.Services;
using ServerApp = Meldaza.Server.ServerApp;
using Meldaza.Tests.Main;
using mixpanel_shared.Domain.Services;
using mixpanel_shared.Services;
using mobile_handler.Domain.Platform.Handlers;
using mobile_handler.Domain.Services.Handlers;
using oauth_shared.Domain.Services;
using oauth_shared.Services.OpenAPI.v1;
using sync_shared.Domain.Services;
using sync_shared.Persistences;

namespace Meldaza.Tests.Server
{
    /// <summary>
    /// The server stand-in on a free loopback port, with azurite on 127.0.0.1:10000 (started by
    /// .ci/run), and MELDAZA_SERVER_URL pointing the app's clients at it.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// The app's data folder: Code reads mail.log from it, and Dispose deletes it with
        /// everything the server wrote.
        /// </summary>
        public readonly string Folder = Directory.CreateTempSubdirectory("meldaza-server-").FullName;
        private readonly WebApplication _app;
        /// <summary>
        /// Device() overwrites HOME for every simulated phone, so the value from before the fixture
        /// is kept here and restored in Dispose.
        /// </summary>
        private readonly string _home = Environment.GetEnvironmentVariable("HOME");

        public StandIn()
        {
            // Port 0 lets the OS pick a free port, so test runs never collide on a fixed one.
            _app = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0", "--Server:DataFolder", Folder });
            _app.StartAsync().GetAwaiter().GetResult();
            // This is read only after StartAsync, so the URL carries the port actually bound
            // rather than 0.
            Environment.SetEnvironmentVariable("MELDAZA_SERVER_URL", _app.Urls.First());
        }

        /// <summary>The code of the last mail the server sent to email.</summary>
        public string Code(string email)
        {
            // Mails in the log are separated by "--- ". The trailing newline keeps this address
            // from matching a longer one that starts with it. Last() throws if no mail went to
            // this address.
            var mails = File.ReadAllText(Path.Combine(Folder, "mail.log")).Split("--- ").Where(m => m.Contains("To: " + email + "\n"));
            // Only the last mail counts, so a resent code replaces an earlier one.
            return Regex.Match(mails.Last(), @"code is (\d{6})").Groups[1].Value;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MELDAZA_SERVER_URL", null);
            Environment.SetEnvironmentVariable("HOME", _home);
            // The app is stopped before its folder is deleted, because the running server writes
            // into that folder.
            _app.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Tests here set process-wide HOME and MELDAZA_SERVER_URL, so they must not overlap.
    /// </summary>
    [CollectionDefinition("server", DisableParallelization = true)]
    public class ServerCollection : ICollectionFixture<StandIn>
    {
    }

    /// <summary>
    /// The phone: MainSession's device; Online is what the platform reports as the network (up
    /// unless a test takes it down); the Forms side does nothing.
    /// </summary>
    public class OnlineDevice : DispatchProxy
    {
        private readonly MainSession.Device _device = new MainSession.Device();
        public bool Online = true;

        /// <summary>
        /// Only IMobilePlatformHandler calls reach the real device. Anything else, such as the
        /// Forms handler, returns a finished task, or true where a Task&lt;bool&gt; is expected.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args)
        {
            // This is checked before the declaring-type branch, so the real device is never asked
            // about the network.
            if (method.Name == nameof(IMobilePlatformHandler.IsInternetConnected))
                return Online;
            if (method.DeclaringType == typeof(IMobilePlatformHandler))
                return method.Invoke(_device, args);
            return method.ReturnType == typeof(Task<bool>) ? Task.FromResult(true) : Task.CompletedTask;
        }
    }

    [Collection("server")]
    public class ServerTests
    {
        private readonly StandIn _server;

        public ServerTests(StandIn server) => _server = server;

        /// <summary>A device of its own (HOME, so its Documents folder and database), with the
        /// sign-in services registered as at the app's start.</summary>
        private static async Task<SharedIOCContainerService> Device()
        {
            var home = Directory.CreateTempSubdirectory("meldaza-device-").FullName;
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            var ioc = new SharedIOCContainerService();
            // The same proxy instance is registered below and also given to AnalyticService, so
            // both see one Online flag.
            var device = DispatchProxy.Create<IMobilePlatformHandler, OnlineDevice>();
            ioc.PlatformContainer.RegisterInstance(device);
            ioc.PlatformContainer.RegisterInstance(DispatchProxy.Create<IAppFormsViewHandler, OnlineDevice>());
            ioc.PlatformContainer.RegisterInstance<IAnalyticService>(new AnalyticService(device));
            // Only the pre-sign-in services are registered here. The tests show AppDbStore appears
            // only after a successful ConnectAndGetTokenAsync.
            await ioc.RegisterServicesBeforeAuthentification();
            return ioc;
        }

        /// <summary>
        /// Every account uses the password "pass-1", which SignedIn and the wrong-password test
        /// rely on.
        /// </summary>
        private async Task<SharedIOCContainerService> SignedUp(string email)
        {
            var ioc = await Device();
            var auth = ioc.PlatformContainer.Resolve<ISharedAuthService>();
            Assert.Equal(AccountStatusType.Created, (await auth.CreateAccountAsync(email, "pass-1", true, false, false)).AccountStatus);
            Assert.Equal(ActivationAccountStatusType.Activated, (await auth.ActivateAccountAsync(email, _server.Code(email))).ActivationStatus);
            Assert.True(await auth.ConnectAndGetTokenAsync(email, "pass-1"));
            return ioc;
        }

        private static async Task<SharedIOCContainerService> SignedIn(string email)
        {
            var ioc = await Device();
            Assert.True(await ioc.PlatformContainer.Resolve<ISharedAuthService>().ConnectAndGetTokenAsync(email, "pass-1"));
            return ioc;
        }

        [Fact]
        public async Task SignUpActivateAndSignInRegisterTheUsersDatabase()
        {
            var ioc = await SignedUp("ana@example.org");

            var auth = ioc.PlatformContainer.Resolve<ISharedAuthService>();
            Assert.Matches("^[0-9a-f]{32}$", auth.UserID);
            Assert.True(ioc.PlatformContainer.IsRegistered<AppDbStore>());
            // HOME still points at this device's home, since Device() set it last.
            Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", $"MELDAZA-v5-{auth.UserID}.db")));
        }

        [Fact]
        public async Task AWrongPasswordOrAnUnknownEmailDoesNotSignIn()
        {
            await SignedUp("bob@example.org");
            var ioc = await Device();
            var auth = ioc.PlatformContainer.Resolve<ISharedAuthService>();

            Assert.False(await auth.ConnectAndGetTokenAsync("bob@example.org", "wrong"));
            Assert.False(await auth.ConnectAndGetTokenAsync("nobody@example.org", "pass-1"));
            Assert.True((await ioc.PlatformContainer.Resolve<IUserAccountService>().GetAccountStatusAsync(new EmailDTO { Email = "nobody@example.org" })).UserNotFound);
            // A refused sign-in must not open a user database.
            Assert.False(ioc.PlatformContainer.IsRegistered<AppDbStore>());
        }

        [Fact]
        public async Task ANoteFolderMadeOnOneDeviceReachesTheOther()
        {
            var first = await SignedUp("cid@example.org");
            var folder = await first.PlatformContainer.Resolve<ISharedMainPageService>().CreateHomeItem(new HomeItemDTO { Title = "Biology", HomeTypeDef = HomeItemType.NoteFolder });
            await first.PlatformContainer.Resolve<ISharedSynchronisationService>().SynchronisationMainPageViewAsync();

            // This is a separate HOME with an empty database, so the folder can only arrive
            // through the server.
            var second = await SignedIn("cid@example.org");
            await second.PlatformContainer.Resolve<ISharedSynchronisationService>().SynchronisationMainPageViewAsync();

            Assert.Equal("Biology", (await second.PlatformContainer.Resolve<INoteFolderService>().GetByIdAsync(folder.HomeItemId))?.Title);
        }

        [Fact]
        public async Task APageImageUploadedOnOneDeviceIsDownloadedByTheOther()
        {
            var first = await SignedUp("dee@example.org");
            var folder = await first.PlatformContainer.Resolve<ISharedMainPageService>().CreateHomeItem(new HomeItemDTO { Title = "Maths", HomeTypeDef = HomeItemType.NoteFolder });
            var note = new sync_shared.Domain.Models.Note { Id = Guid.NewGuid().ToString(), Title = "Sums", NoteFolderId = folder.HomeItemId, CreationDate = DateTimeOffset.Now, LastUpdatedDate = DateTimeOffset.Now };
            await first.PlatformContainer.Resolve<INoteService>().AddAsync(note);
            var image = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
            // Sixteen random bytes make the comparison below prove that the downloaded file is
            // this upload.
            var bytes = Guid.NewGuid().ToByteArray();
            File.WriteAllBytes(image, bytes);
            var page = (await first.PlatformContainer.Resolve<ISharedNotesService>().AddImageToNote(image, note.Id)).Single();
            await first.PlatformContainer.Resolve<ISharedSynchronisationService>().SynchronisationMainPageViewAsync();
            await first.PlatformContainer.Resolve<ISharedSynchronisationService>().SynchronisationFileToUploadAsync();

            var second = await SignedIn("dee@example.org");
            var sync = second.PlatformContainer.Resolve<ISharedSynchronisationService>();
            await sync.SynchronisationMainPageViewAsync();
            Assert.True(await sync.SynchronisationPagesViewAsync(SynchroPagesType.SyncNotePages, note.Id));

            // HOME is now the second device's home, so this reads the downloaded copy and not the
            // original.
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", page.BlobImageId + ".jpg")));
        }
    }
}
