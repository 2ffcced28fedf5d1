using System.IO.Compression;
using System.Text.Json.Nodes;
using Meldaza.Tests.App;
using Meldaza.Tests.Server;

namespace Meldaza.Tests.MemosContactsScan
{
    [Collection("server")]
    public class ScanMemosContactsTests
    {
        private readonly StandIn _server;

        public ScanMemosContactsTests(StandIn server) => _server = server;

        /// <summary>A scanned session as the scanner writes it: a note of two pages, a diary page not to be overwritten (left out) and a memo.</summary>
        private static string ScannedSession()
        {
            var folder = Directory.CreateTempSubdirectory("meldaza-scan-").FullName;
            foreach (var name in new[] { "page1.png", "page2.png", "memo1.png" })
                File.WriteAllBytes(Path.Combine(folder, name), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"));
            JsonObject Page(int id, string file) => new JsonObject { ["page"] = new JsonObject { ["paperID"] = 1, ["paperName"] = "Note", ["pageID"] = id, ["filename"] = file, ["width"] = 60, ["height"] = 80 } };
            JsonObject Document(int app, params JsonObject[] pages) => new JsonObject { ["document"] = new JsonObject
            {
                ["appID"] = app, ["appName"] = "", ["category"] = "", ["color"] = "blue", ["colorID"] = 1,
                ["actionbox"] = false, ["overwrite"] = false, ["landscape"] = false, ["pages"] = new JsonArray(pages),
            } };
            var session = new JsonObject { ["IDSession"] = 0, ["session"] = new JsonArray(Document(1, Page(1, "page1.png"), Page(2, "page2.png")), Document(2, Page(1, "page1.png")), Document(3, Page(1, "memo1.png"))) };
            File.WriteAllText(Path.Combine(folder, "oxfordtags.json"), session.ToJsonString());
            return folder;
        }

        /// <summary>
        /// The scan button (its tutorial first), then the host's `scan FOLDER`: the note and
        /// the memo reach the data store and the main page lists them, the scan is told in a toast
        /// and listed in the notification centre.
        /// </summary>
        [Fact]
        public void A_scanned_session_is_listed_on_the_main_page_and_in_the_notification_centre()
        {
            using var app = new SignedInApp(_server, "scan@example.org");
            app.Tap("tap Frame", true);
            Assert.Contains("TutorialScanPopupPage", app.Print());
            app.Back();
            app.Event("scan", ScannedSession());
            // The toast telling where the scan is stored
            app.CloseAllPopups();

            var main = app.Print();
            Assert.Contains("1 MEMO", main);
            Assert.Contains("1 NOTE", main);

            app.Run(app.Vm<Meldaza.ViewModels.MainViewModel>().OpenNotificationsCommand);
            var centre = app.Print();
            Assert.Contains("NotificationCenterPage", centre);
            Assert.Contains("was added to folder \"MEMO\"", centre);
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// The memos from the main page, one memo opened, a reminder set from its
        /// menu (tracked once), the reminder opened from the notification centre, the memo deleted
        /// there after the confirmation: the main page lists no memo.
        /// </summary>
        [Fact]
        public void A_memo_is_opened_given_a_reminder_and_deleted()
        {
            using var app = new SignedInApp(_server, "memo@example.org");
            app.Tap("tap Frame", true);
            app.Back();
            app.Event("scan", ScannedSession());
            // The toast telling where the scan is stored
            app.CloseAllPopups();
            app.Tap("My Memos");
            Assert.Contains("MemoFolderDetailPage", app.Print());
            app.Tap("tap Grid", true);
            Assert.Contains("MemoDetailPage", app.Print());

            app.Tap("tool [⋮]");
            app.Tap("Memo Page");
            app.Tap("button [OK]");
            Assert.Single(System.IO.File.ReadAllLines(System.IO.Path.Combine(app.Home, "device", "services.log")), l => l.Contains("reminder_add"));

            // The reminder, among the notification centre's reminders, opens the memo
            app.Back();
            app.Back();
            app.Run(app.Vm<Meldaza.ViewModels.MainViewModel>().OpenNotificationsCommand);
            app.Tap("Reminders");
            app.Tap("tap NotificationItem");
            Assert.Contains("MemoDetailPage", app.Print());

            app.Tap("tool [⋮]");
            app.Tap("button [Delete memo]");
            app.Tap("button [Delete]");
            // Back in the notification centre, then on the main page: no memo left
            app.Back();
            Assert.DoesNotContain("My Memos", app.Print());
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// The second account's invitation link opened (`link`): the contact is added on
        /// both sides and the contacts page lists it; renamed, then deleted from its options.
        /// </summary>
        [Fact]
        public async Task An_invitation_link_adds_the_contact_who_is_renamed_and_deleted()
        {
            await SignedInApp.CreateAccount(_server, "inviter@example.org");
            var url = Environment.GetEnvironmentVariable("MELDAZA_SERVER_URL");
            using var http = new HttpClient { BaseAddress = new Uri(url) };
            var token = await http.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["client_id"] = http_shared.Services.ServerRoutes.ClientId, ["grant_type"] = "password", ["username"] = "inviter@example.org", ["password"] = SignedInApp.Password }));
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", JsonNode.Parse(await token.Content.ReadAsStringAsync())["access_token"].ToString());
            await http.PostAsync("/api/v3/contact/pseudo", JsonContent("{\"pseudoName\":\"Bob\"}"));
            var contactToken = JsonNode.Parse(await http.GetStringAsync("/api/v3/contact/pseudotoken"))["contactToken"].ToString();

            using var app = new SignedInApp(_server, "invited@example.org");
            // The pseudonym of the one invited is set as the contacts page asks for it
            app.Event("link", "meldazalink://contact?p=Bob&c=" + contactToken);
            var contacts = app.Vm<Meldaza.ViewModels.ContactListViewModel>();
            app.Run(contacts.AddContactCommand);
            app.Type("entry", "Ana");
            app.Tap("button [Accept]");
            app.Tap("button [OK]");
            app.Event("link", "meldazalink://contact?p=Bob&c=" + contactToken);

            contacts = app.Vm<Meldaza.ViewModels.ContactListViewModel>();
            var bob = Assert.Single(contacts.Contacts);
            Assert.Equal("Bob", bob.Name);
            // The app's UI loop is this thread's context now: the server is asked without awaiting on it.
            var inviterContacts = JsonNode.Parse(http.GetStringAsync("/api/v3/contact/list").GetAwaiter().GetResult());
            Assert.Contains("Ana", inviterContacts.ToJsonString());

            // The toast off, the row's options button
            app.CloseAllPopups();
            app.Tap("\uE941");
            app.Tap("Rename");
            app.Type("entry", "Bobby");
            app.Tap("button [Save]");
            Assert.Equal("Bobby", Assert.Single(app.Vm<Meldaza.ViewModels.ContactListViewModel>().Contacts).Name);

            app.Tap("\uE941");
            app.Tap("Delete");
            app.Tap("button [Delete]");
            Assert.Empty(app.Vm<Meldaza.ViewModels.ContactListViewModel>().Contacts);
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// A link the server refuses (opened before one's pseudonym is chosen, or with an
        /// unknown token) opens the contacts page with the toast of that answer, not the success.
        /// </summary>
        [Fact]
        public void A_refused_invitation_link_says_so_on_the_contacts_page()
        {
            using var app = new SignedInApp(_server, "s25-link@example.com");
            app.Event("link", "meldazalink://contact?p=Bob&c=0123456789abcdef0123456789abcdef");
            Assert.Contains("ContactListPage", app.Print());
            Assert.Contains("There was a problem adding the Contact. Please, try again.", app.Print());
            app.CloseAllPopups();

            Task.Run(() => SignedInApp.InvitationLink("s25-link@example.com", "Ana")).Wait();
            app.Event("link", "meldazalink://contact?p=Bob&c=0123456789abcdef0123456789abcdef");
            Assert.Contains("Your invitation has expired. Please request a new one.", app.Print());
            Assert.DoesNotContain("Contact added successfully", app.Print());
            Assert.Empty(app.Vm<Meldaza.ViewModels.ContactListViewModel>().Contacts);
        }

        private static StringContent JsonContent(string json) => new StringContent(json, System.Text.Encoding.UTF8, "application/json");
    }
}
