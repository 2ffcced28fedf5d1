/*
 * Runs two independently built app service graphs, both signed in to one account, through the real
 * synchronisation service. The tests check how notes, page images and folder edits travel between
 * the two. Each Device has its own temporary HOME and container. The services read HOME while they
 * run, so every resolve goes through Use, which sets the variable first. SyncAsync waits over a
 * second before each main-page sync. SignedIn builds a device, ScanNoteAsync hands it a scanned
 * session, and the folder helpers create and rename a shared folder. The last test starts and
 * stops its own server app so that the server can be made unreachable.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using DryIoc;
using main_shared.Domain.Plateform;
using main_shared.Domain.Services;
using main_shared.ModelsDTO.Attributes;
using main_shared.Services;
using Meldaza.Tests.App;
using Meldaza.Tests.Main;
using Meldaza.Tests.Server;
using Meldaza.ViewModels;
using Microsoft.AspNetCore.Builder;
using mixpanel_shared.Domain.Services;
using mixpanel_shared.Services;
using mobile_handler.Domain.Platform.Handlers;
using mobile_handler.Domain.Services.Handlers;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using ServerApp = Meldaza.Server.ServerApp;

namespace Meldaza.Tests.Sync
{
    /// <summary>
    /// One account on two phones, each with its own data folder, against the server stand-in and
    /// azurite: what one makes, edits or deletes reaches the other through the sync the screens
    /// run (ISharedSynchronisationService).
    /// </summary>
    [Collection("server")]
    public class TwoDevicesSyncTests
    {
        /// <summary>
        /// Supplied by the "server" collection fixture; its Code gives the activation code sent to
        /// an address.
        /// </summary>
        private readonly StandIn _server;

        public TwoDevicesSyncTests(StandIn server) => _server = server;

        /// <summary>
        /// One phone: its data folder, the proxy whose Online flag the tests switch, and the
        /// container that holds its services.
        /// </summary>
        private sealed class Device
        {
            public string Home;
            public OnlineDevice Phone;
            public IContainer Services;

            public string Documents => Path.Combine(Home, "Documents");

            /// <summary>The device's data folder is HOME's, read by the services as they run.</summary>
            public T Use<T>()
            {
                // HOME is process-wide, so a service used after another device has been touched
                // must be resolved again through Use instead of being kept.
                Environment.SetEnvironmentVariable("HOME", Home);
                return Services.Resolve<T>();
            }

            public async Task<bool> SyncAsync()
            {
                // A table is synced at most once a second.
                await Task.Delay(1100);
                // The result is passed on as is. The tests below expect false when the phone is
                // offline, and also when a sync has nothing left to do.
                return await Use<ISharedSynchronisationService>().SynchronisationMainPageViewAsync();
            }
        }

        /// <summary>
        /// Builds a container the way the app does before authentication, with this device's
        /// proxies and an analytics service. With signUp, it first creates the account and
        /// activates it using the code function (the fixture's Code when none is given). It then
        /// signs in and fails the test if no token is obtained.
        /// </summary>
        private async Task<Device> SignedIn(string email, bool signUp = false, Func<string, string> code = null)
        {
            var device = new Device { Home = Directory.CreateTempSubdirectory("meldaza-phone-").FullName };
            Directory.CreateDirectory(device.Documents);
            // Set before any service is built, so the stores open inside this device's folder.
            Environment.SetEnvironmentVariable("HOME", device.Home);
            var ioc = new SharedIOCContainerService();
            // This same proxy instance becomes Phone, so switching Phone.Online changes what these
            // services see; the forms-view handler gets a separate proxy.
            var handler = DispatchProxy.Create<IMobilePlatformHandler, OnlineDevice>();
            device.Phone = (OnlineDevice)(object)handler;
            ioc.PlatformContainer.RegisterInstance(handler);
            ioc.PlatformContainer.RegisterInstance(DispatchProxy.Create<IAppFormsViewHandler, OnlineDevice>());
            ioc.PlatformContainer.RegisterInstance<IAnalyticService>(new AnalyticService(handler));
            await ioc.RegisterServicesBeforeAuthentification();
            var auth = ioc.PlatformContainer.Resolve<ISharedAuthService>();
            if (signUp)
            {
                await auth.CreateAccountAsync(email, SignedInApp.Password, true, false, false);
                await auth.ActivateAccountAsync(email, (code ?? _server.Code)(email));
            }
            Assert.True(await auth.ConnectAndGetTokenAsync(email, SignedInApp.Password));
            // The platform container, which now holds the signed-in services, becomes the device's
            // services.
            device.Services = ioc.PlatformContainer;
            return device;
        }

        /// <summary>A scanned session of one note of two pages, as the camera hands it in (filed
        /// by its colour: in the colour's default folder).</summary>
        private static async Task ScanNoteAsync(Device device, string title, bool byColour = false)
        {
            // The session folder cache1 sits inside a scans folder, and that parent folder is what
            // the registration call below receives, with session id 1.
            var tmp = Path.Combine(device.Home, "scans");
            var session = Directory.CreateDirectory(Path.Combine(tmp, "cache1")).FullName;
            string Page(int id) => $"{{\"page\":{{\"paperID\":1,\"paperName\":\"Note\",\"pageID\":{id},\"filename\":\"page{id}.png\",\"width\":60,\"height\":80}}}}";
            // With byColour, the document gets an empty folder name and folder id 0, so it is
            // filed in its colour's default folder.
            File.WriteAllText(Path.Combine(session, "oxfordtags.json"),
                $"{{\"IDSession\":1,\"session\":[{{\"document\":{{\"appID\":1,\"appName\":\"Notes\",\"category\":\"Notes\",\"title\":\"{title}\",\"titleID\":1,{(byColour ? "\"folder\":\"\",\"folderID\":0," : "")}\"color\":\"blue\",\"colorID\":1,\"actionbox\":false,\"overwrite\":false,\"landscape\":false,\"pages\":[{Page(1)},{Page(2)}]}}}}]}}");
            // Both pages get the same fixed image bytes.
            for (int i = 1; i <= 2; i++)
                File.WriteAllBytes(Path.Combine(session, $"page{i}.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"));
            Assert.True(await device.Use<IScanPagesPlatformService>().RegisterNewScanPagesInDataStore(1, tmp, CancellationToken.None));
        }

        [Fact]
        public async Task WhatOnePhoneScansTheOtherGetsWithItsPagesAndItsEditsAndDeletionsComeBack()
        {
            var first = await SignedIn("two@example.org", signUp: true);
            await ScanNoteAsync(first, "Biology");
            var note = Assert.Single(first.Use<INoteService>().ListOrderedByCreationDateDesc(false));
            var pages = first.Use<INotePageService>().ListOrderedByPageFromParentId(note.Id).Select(p => p.Id).ToList();
            Assert.Equal(2, pages.Count);
            // Pushes the note and its two pages, and also the folder the note was filed in.
            Assert.True(await first.SyncAsync());

            // The second device is built only after the push, in its own HOME, and pulls on its
            // first sync; the note keeps its id across devices.
            var second = await SignedIn("two@example.org");
            Assert.True(await second.SyncAsync());
            var pulled = Assert.Single(second.Use<INoteService>().ListOrderedByCreationDateDesc(false));
            Assert.Equal(note.Id, pulled.Id);
            // The main-page sync brings the note but not its page images; those come from a
            // separate pages sync for that note. Each image is Documents/<page id>.jpg on both
            // phones and is compared byte for byte.
            Assert.True(await second.Use<ISharedSynchronisationService>().SynchronisationPagesViewAsync(SynchroPagesType.SyncNotePages, note.Id));
            foreach (var page in pages)
                Assert.Equal(File.ReadAllBytes(Path.Combine(first.Documents, page + ".jpg")), File.ReadAllBytes(Path.Combine(second.Documents, page + ".jpg")));

            var folders = second.Use<INoteFolderService>();
            var folder = await folders.GetByIdAsync(pulled.NoteFolderId);
            // The NoteFolder copy constructor carries over the other fields; the new
            // LastUpdatedDate marks this as the more recent change.
            await folders.UpdateAsync(folder.Id, new NoteFolder(folder) { Title = "Science", LastUpdatedDate = DateTimeOffset.UtcNow });
            await second.Use<INoteService>().DeleteAsync(note.Id);
            Assert.True(await second.SyncAsync());

            Assert.True(await first.SyncAsync());
            Assert.Empty(first.Use<INoteService>().ListOrderedByCreationDateDesc(false));
            Assert.Equal("Science", (await first.Use<INoteFolderService>().GetByIdAsync(folder.Id)).Title);
            // One more sync, with nothing new on either side, reports false.
            Assert.False(await first.SyncAsync());
        }

        /// <summary>
        /// A note scanned into its colour's folder (the server's default folder) is counted there
        /// after the phone's sync and on the other phone.
        /// </summary>
        [Fact]
        public async Task AScannedNoteIsCountedInItsColourFolderAfterTheSyncOnBothPhones()
        {
            var first = await SignedIn("s22-count@example.com", signUp: true);
            await ScanNoteAsync(first, "Biology", byColour: true);
            Assert.True(await first.SyncAsync());
            var second = await SignedIn("s22-count@example.com");
            Assert.True(await second.SyncAsync());
            foreach (var phone in new[] { first, second })
                Assert.Equal(1, Assert.Single(await phone.Use<ISharedMainPageService>().ListOfAllHomeItems()).Count);
        }

        /// <summary>
        /// A notes folder opened in the app syncs the notes before it lists them: the note the
        /// other phone scanned since the main page's sync is there at the first opening.
        /// </summary>
        [Fact]
        public async Task ANotesFolderOpenedListsTheNoteTheOtherPhoneScannedMeanwhile()
        {
            var first = await SignedIn("s22-open@example.com", signUp: true);
            await ScanNoteAsync(first, "Biology", byColour: true);
            Assert.True(await first.SyncAsync());
            // Signs in to the existing account (create: false) after the first scan has reached
            // the server.
            using var app = new SignedInApp(_server, "s22-open@example.com", create: false);
            // Off the app's UI loop, whose context an await would wait for.
            Task.Run(async () =>
            {
                await ScanNoteAsync(first, "Geology", byColour: true);
                Assert.True(await first.SyncAsync());
            }).Wait();

            // The work above left HOME set to the first phone's folder, and the app's services
            // need their own folder back.
            Environment.SetEnvironmentVariable("HOME", app.Home);
            app.Run(app.Vm<MainViewModel>().Items.Single().ItemTappedCommand);
            // Two notes: the one synced before the app opened, and Geology, which only the
            // folder's own sync could have brought.
            Assert.Equal(2, app.Vm<CardOrNoteFolderDetailViewModel>().Items.Count);
        }

        /// <summary>Both phones on one account, with a folder the first made and both synced.</summary>
        private async Task<(Device, Device, NoteFolder)> TwoPhonesWithAFolderAsync(string email, Func<string, string> code = null)
        {
            // The code function is passed on to sign-up, for a server whose mail goes somewhere
            // other than the fixture.
            var first = await SignedIn(email, signUp: true, code: code);
            var folder = await first.Use<INoteFolderService>().AddAsync(new NoteFolder { Title = "Inbox" });
            Assert.True(await first.SyncAsync());
            var second = await SignedIn(email);
            Assert.True(await second.SyncAsync());
            return (first, second, folder);
        }

        private static async Task<NoteFolder> RenameAsync(Device device, string id, string title)
        {
            var folders = device.Use<INoteFolderService>();
            var folder = await folders.GetByIdAsync(id);
            // Returns the updated folder, with the new title and a current LastUpdatedDate.
            return await folders.UpdateAsync(id, new NoteFolder(folder) { Title = title, LastUpdatedDate = DateTimeOffset.UtcNow });
        }

        /// <summary>
        /// Both phones rename one folder: the sync pulls before it pushes, so the rename that
        /// reached the server first overwrites the other, whose own change is then dropped.
        /// </summary>
        [Fact]
        public async Task OfTwoRenamesOfOneFolderTheOneSyncedFirstStaysOnBothPhones()
        {
            var (first, second, folder) = await TwoPhonesWithAFolderAsync("clash@example.org");

            // Both renames are made locally before either phone syncs.
            await RenameAsync(first, folder.Id, "Renamed first");
            await RenameAsync(second, folder.Id, "Renamed second");
            Assert.True(await first.SyncAsync());
            Assert.True(await second.SyncAsync());
            // Result ignored: this only lets the first phone take whatever the second sent.
            await first.SyncAsync();

            Assert.Equal("Renamed first", (await second.Use<INoteFolderService>().GetByIdAsync(folder.Id)).Title);
            Assert.Equal("Renamed first", (await first.Use<INoteFolderService>().GetByIdAsync(folder.Id)).Title);
            // The overwritten rename leaves nothing queued on the second phone.
            Assert.False(second.Use<INoteFolderService>().HasPendingOperations());
        }

        [Fact]
        public async Task OfflineASyncDoesNothingAndTheChangesGoOnceOnlineAgain()
        {
            var (first, second, folder) = await TwoPhonesWithAFolderAsync("away@example.org");

            // Only the second phone's handler reports no connection; the server itself stays
            // reachable.
            second.Phone.Online = false;
            await RenameAsync(second, folder.Id, "Renamed offline");
            Assert.False(await second.SyncAsync());
            await first.SyncAsync();
            // The first phone still has the original title "Inbox", because nothing has left the
            // second phone.
            Assert.Equal("Inbox", (await first.Use<INoteFolderService>().GetByIdAsync(folder.Id)).Title);

            second.Phone.Online = true;
            Assert.True(await second.SyncAsync());
            Assert.True(await first.SyncAsync());
            Assert.Equal("Renamed offline", (await first.Use<INoteFolderService>().GetByIdAsync(folder.Id)).Title);
        }

        /// <summary>
        /// One phone deletes a folder and syncs while the other renames it: the deletion reaches
        /// the other phone, whose rename of a folder no longer there is dropped.
        /// </summary>
        [Fact]
        public async Task AFolderDeletedOnOnePhoneIsGoneFromTheOtherThatRenamedIt()
        {
            var (first, second, folder) = await TwoPhonesWithAFolderAsync("gone@example.org");

            await first.Use<INoteFolderService>().DeleteAsync(folder.Id);
            Assert.True(await first.SyncAsync());
            // The second phone renames after the deletion has reached the server but before it has
            // pulled that deletion.
            await RenameAsync(second, folder.Id, "Renamed");
            Assert.True(await second.SyncAsync());
            await first.SyncAsync();

            // The second phone's own sync removed the folder locally and discarded its queued
            // rename.
            Assert.Null(await second.Use<INoteFolderService>().GetByIdAsync(folder.Id));
            Assert.False(second.Use<INoteFolderService>().HasPendingOperations());
            Assert.Null(await first.Use<INoteFolderService>().GetByIdAsync(folder.Id));
        }

        /// <summary>
        /// The server stopped while the phones run (the network is up): a sync reaches nothing,
        /// the change made meanwhile stays on the phone, pending, and goes once the server is back.
        /// </summary>
        [Fact]
        public async Task WithTheServerStoppedTheChangeStaysOnThePhoneAndGoesOnceItIsBack()
        {
            // Saved so the finally block can restore the shared server's URL for the other tests.
            var shared = Environment.GetEnvironmentVariable("MELDAZA_SERVER_URL");
            var data = Directory.CreateTempSubdirectory("meldaza-server-").FullName;
            // Port 0 gets a free loopback port, which is read and released so the server app can
            // bind it.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            // Builds and starts a server app synchronously on this URL and data folder; a later
            // call reuses the same folder, so what was stored before the stop is there again.
            WebApplication Start()
            {
                var app = ServerApp.Build(new[] { "--urls", url, "--Server:DataFolder", data });
                app.StartAsync().GetAwaiter().GetResult();
                return app;
            }
            var server = Start();
            Environment.SetEnvironmentVariable("MELDAZA_SERVER_URL", url);
            try
            {
                var (first, second, folder) = await TwoPhonesWithAFolderAsync("down@example.org",
                    email => Regex.Match(File.ReadAllText(Path.Combine(data, "mail.log")), @"code is (\d{6})").Groups[1].Value);
                await server.StopAsync();

                await RenameAsync(second, folder.Id, "Renamed while down");
                // Not asserted: with the server down, this sync only has to leave the change in
                // place.
                await second.SyncAsync();
                Assert.Equal("Renamed while down", (await second.Use<INoteFolderService>().GetByIdAsync(folder.Id)).Title);
                Assert.True(second.Use<INoteFolderService>().HasPendingOperations());

                // Reassigned so that the finally block stops the instance that is running.
                server = Start();
                Assert.True(await second.SyncAsync());
                Assert.False(second.Use<INoteFolderService>().HasPendingOperations());
                Assert.True(await first.SyncAsync());
                Assert.Equal("Renamed while down", (await first.Use<INoteFolderService>().GetByIdAsync(folder.Id)).Title);
            }
            finally
            {
                // Stops this test's own server before the shared URL is restored.
                await server.StopAsync();
                Environment.SetEnvironmentVariable("MELDAZA_SERVER_URL", shared);
            }
        }
    }
}
