using Microsoft.Data.Sqlite;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using sync_shared.Services;
using sync_shared.Services.Blobs;
using sync_shared.Services.OpenAPI.v1;

namespace Meldaza.Tests.Sync
{
    /// <summary>
    /// This shares the serialized collection because AppDbStore's path and the sync flags are
    /// static.
    /// </summary>
    [Collection("sync database")]
    public class SyncSharedTests
    {
        [Fact]
        public async Task ANewDatabaseGetsItsTablesAndOpensAgainWithItsRows()
        {
            var path = Path.Combine(Path.GetTempPath(), "meldaza-test-" + Guid.NewGuid() + ".db");
            var store = await TestDb.OpenAsync(path);

            var tables = new List<string>();
            using (var connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                using var command = new SqliteCommand("SELECT name FROM sqlite_master WHERE type = 'table'", connection);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                    tables.Add(reader.GetString(0));
            }
            foreach (var set in typeof(sync_shared.Persistences.Contexts.AppDbContext).GetProperties().Where(p => p.PropertyType.Name.StartsWith("DbSet")))
                Assert.Contains(set.Name == "NoteFolders" ? "NotesFolders" : set.Name, tables);
            // Names starting with "__" or "sqlite" are left out of the count.
            Assert.Equal(27, tables.Count(p => !p.StartsWith("__") && !p.StartsWith("sqlite")));

            await new SettingService(store).AddAsync("$S_UserEmailAddress", "ann@example.org", CloudOperationType.None);
            // The store is closed before the same file is opened again, so the reopen has to read
            // what was written to disk.
            store.Dispose();

            var again = await TestDb.OpenAsync(path);
            Assert.Equal("ann@example.org", (await new SettingService(again).GetByIdAsync("$S_UserEmailAddress")).KeyValue);
        }

        [Fact]
        public async Task NotesWithPagesAreAddedUpdatedListedAndDeletedWithEachChangeTracked()
        {
            var store = await TestDb.OpenAsync();
            // Offline, the services only record their changes and never call out.
            var (account, _) = TestAccount.Create(online: false);
            var notes = new NoteService(store, account);
            var pages = new NotePageService(store, account);

            var note = await notes.AddAsync(new Note { Title = "Biology", NoteFolderId = "folder1", PagesCount = 2 });
            // Pages are added in reverse order, so the listing below proves it sorts by SortOrder
            // and not by insertion.
            var second = await pages.AddAsync(new NotePage { NoteId = note.Id, SortOrder = 2, BlobImageId = "b2" });
            var first = await pages.AddAsync(new NotePage { NoteId = note.Id, SortOrder = 1, BlobImageId = "b1" });

            Assert.Equal(note.Id, Assert.Single(notes.ListByParentId("folder1")).Id);
            Assert.Equal(new[] { first.Id, second.Id }, pages.ListOrderedByPageFromParentId(note.Id).Select(p => p.Id));

            var added = note.LastUpdatedDate;
            // The pause makes the update's stamp later than the add's.
            await Task.Delay(5);
            await notes.UpdateAsync(note.Id, new Note(note) { Title = "Cell biology", PagesCount = 1 });
            await pages.DeleteAsync(second.Id);

            var stored = await notes.GetByIdAsync(note.Id);
            Assert.Equal("Cell biology", stored.Title);
            Assert.True(stored.LastUpdatedDate > added);
            Assert.Equal(first.Id, Assert.Single(pages.ListOrderedByPageFromParentId(note.Id)).Id);
            Assert.Null(await pages.GetByIdAsync(second.Id));

            Assert.True(notes.HasPendingOperations());
            var tracker = store.GetTrackerOperation();
            Assert.Equal(new[] { (note.Id, OperationType.OP_ADD), (note.Id, OperationType.OP_UPDATE) },
                tracker.ListOrderByUpdate(nameof(Note), null).Select(p => (p.ItemId, p.OpType)));
            // These are compared sorted, which checks which operations were tracked but not their
            // order. The delete is tracked in addition to the earlier add and does not cancel it.
            Assert.Equal(new[] { (first.Id, OperationType.OP_ADD), (second.Id, OperationType.OP_ADD), (second.Id, OperationType.OP_DELETE) }.OrderBy(p => p),
                tracker.ListOrderByUpdate(nameof(NotePage), null).Select(p => (p.ItemId, p.OpType)).OrderBy(p => p));
        }

        [Fact]
        public async Task ASyncPushesTheTrackedChangesAndAnotherDevicePullsThem()
        {
            using var server = new TestServer();
            var (account, _) = TestAccount.Create();
            var store = await TestDb.OpenAsync();
            var notes = server.Serve(() => new NoteService(store, account));
            var kept = await notes.AddAsync(new Note { Title = "Kept", NoteFolderId = "f" });
            var dropped = await notes.AddAsync(new Note { Title = "Dropped", NoteFolderId = "f" });
            Assert.True(await notes.SyncTableAsync(50, TimeSpan.Zero));
            Assert.False(notes.HasPendingOperations());
            Assert.Equal(2, server.Items(nameof(Note)).Count());

            await notes.UpdateAsync(kept.Id, new Note(kept) { Title = "Kept, renamed" });
            await notes.DeleteAsync(dropped.Id);
            Assert.True(notes.HasPendingOperations());
            await Task.Delay(1100);
            Assert.True(await notes.SyncTableAsync(50, TimeSpan.Zero));

            Assert.False(notes.HasPendingOperations());
            Assert.Equal("Kept, renamed", (string)Assert.Single(server.Items(nameof(Note)))["title"]);
            // The dropped note stays on the server as a tombstone.
            Assert.Equal(dropped.Id, (string)Assert.Single(server.Items(nameof(Note), deleted: true))["id"]);

            // A second empty database stands for another device that shares the same server.
            var other = await TestDb.OpenAsync();
            var otherNotes = server.Serve(() => new NoteService(other, account));
            Assert.True(await otherNotes.SyncTableAsync(50, TimeSpan.Zero));
            var pulled = Assert.Single(otherNotes.ListByParentId("f"));
            Assert.Equal((kept.Id, "Kept, renamed"), (pulled.Id, pulled.Title));
            Assert.False(otherNotes.HasPendingOperations());
            Assert.False(await otherNotes.HasRemotePendingOperations());
        }

        [Fact]
        public async Task ASyncThatTheServerRefusesEndsAndKeepsTheChangeForLater()
        {
            // Every POST is refused with a 500. Other methods still reach the tables.
            using var server = new TestServer { Answer = (method, route) => method == "POST" ? (500, "") : null };
            var (account, _) = TestAccount.Create();
            var store = await TestDb.OpenAsync();
            var folders = server.Serve(() => new NoteFolderService(store, account));
            await folders.AddAsync(new NoteFolder { Title = "Inbox" });

            var sync = folders.SyncTableAsync(50, TimeSpan.Zero);
            // The 10 s bound makes a sync that never ends fail the test instead of hanging the
            // run.
            Assert.Same(sync, await Task.WhenAny(sync, Task.Delay(10000)));

            Assert.True(folders.HasPendingOperations());
            // Exactly one POST shows that the refused change is not retried within this call.
            Assert.Single(server.Requests, p => p.StartsWith("POST"));
        }

        [Fact]
        public async Task DateOrderedListsComeInTheirOrder()
        {
            var store = await TestDb.OpenAsync();
            var (account, _) = TestAccount.Create(online: false);
            var queries = new SearchQueryService(store);
            foreach (var word in new[] { "first", "second", "third" })
            {
                await queries.AddAsync(new SearchQuery { SearchQueryId = word, Keywords = word });
                // The pauses give each item its own stamp, so the order asserted below is fully
                // determined.
                await Task.Delay(5);
            }
            Assert.Equal(new[] { "third", "second", "first" }, queries.ListOrderedByCreationDate(0, 10).Select(p => p.Keywords));
            // The list is newest first by default, and true gives oldest first. The first two
            // arguments act as offset and count, so (1, 1, true) gives "second".
            Assert.Equal(new[] { "second", "third" }, queries.ListOrderedByCreationDate(1, 1, true).Concat(queries.ListOrderedByCreationDate(2, 1, true)).Select(p => p.Keywords));

            var folders = new FlashCardFolderService(store, account);
            var decks = new List<string>();
            foreach (var title in new[] { "a", "b", "c" })
            {
                decks.Add((await folders.AddAsync(new FlashCardFolder { Title = title })).Id);
                await Task.Delay(5);
            }
            // Updating "a" moves it to the front by updated date, while its place by creation date
            // stays the same.
            await folders.UpdateAsync(decks[0], new FlashCardFolder(await folders.GetByIdAsync(decks[0])) { Title = "a2" });
            Assert.Equal(new[] { "a2", "c", "b" }, folders.ListOrderedByUpdatedDate(0, 10).Select(p => p.Title));
            Assert.Equal(new[] { "a2", "b", "c" }, folders.ListOrderedByCreationDate(0, 10, true).Select(p => p.Title));

            var flashPages = new FlashCardPageService(store, account);
            var ocrPages = new OCRPageService(store, account);
            var documents = new SharingDocumentService(store, account);
            for (var i = 0; i < 2; i++)
            {
                await flashPages.AddAsync(new FlashCardPage { FlashCardId = "card", PageId = i });
                await ocrPages.AddAsync(new OCRPage { OcrValue = "ocr" + i });
                await documents.AddAsync(new SharingDocument { HashItem = "doc" + i, TableType = TableTypeDef.NoteZip });
                await Task.Delay(5);
            }
            Assert.Equal(new int?[] { 1, 0 }, flashPages.ListOrderedByCreationDate(0, 10).Select(p => p.PageId));
            Assert.Equal(new int?[] { 0, 1 }, flashPages.ListOrderedByUpdatedDate(0, 10, true).Select(p => p.PageId));
            Assert.Equal(new[] { "ocr1", "ocr0" }, ocrPages.ListOrderedByUpdatedDate(0, 10).Select(p => p.OcrValue));
            Assert.Equal(new[] { "ocr0", "ocr1" }, ocrPages.ListOrderedByCreationDate(0, 10, true).Select(p => p.OcrValue));
            Assert.Equal(new[] { "doc1", "doc0" }, documents.ListOrderedByCreationDate(0, 10).Select(p => p.HashItem));
            // Offset 1, count 1, newest first gives the second-newest document.
            Assert.Equal(new[] { "doc0" }, documents.ListOrderedByUpdatedDate(1, 1).Select(p => p.HashItem));
        }

        [Fact]
        public async Task BlobTokenAnswersAreTurnedIntoResponses()
        {
            using var server = new TestServer();
            var (account, state) = TestAccount.Create();
            var images = server.Serve(() => new BlobImageTokenService(account));

            // This Answer ignores the route and answers every request.
            server.Answer = (method, route) => (200, "{\"id\":\"img1\",\"urlToken\":\"http://127.0.0.1/images?sig=1\"}");
            var granted = await images.GetBlobImageReadContainerTokenAsync("img1");
            Assert.True(granted.Success);
            Assert.Equal(("img1", "http://127.0.0.1/images?sig=1"), (granted.Item.Id, granted.Item.UrlToken));
            Assert.Equal("GET api/v2/BlobImage/img1/read", server.Requests.Last());
            // The bearer token is the one returned by RefreshTokenOfApiAsync.
            Assert.Equal("Bearer token-of-ann", server.Authorization);

            // A 400 whose message is "Id already used" is reported as IdAlreadyExits and does not
            // ask for a new sign-in.
            server.Answer = (method, route) => (400, "{\"statusCode\":400,\"message\":\"Id already used\"}");
            var refused = await images.SetBlobImageWriteContainerTokenAsync("img1");
            Assert.False(refused.Success);
            Assert.True(refused.IdAlreadyExits);
            Assert.False(refused.NotAuthorized);
            Assert.Equal(0, state.SignInRenewals);

            // A 401 asks for a new sign-in exactly once, and the list call returns null.
            server.Answer = (method, route) => (401, "");
            var unauthorized = await images.GetBlobImageReadContainerTokenAsync("img1");
            Assert.True(unauthorized.NotAuthorized);
            Assert.Null(unauthorized.Item);
            Assert.Equal(1, state.SignInRenewals);
            Assert.Null(await images.ListBlobImageContainerTokenAsync(new List<string> { "img1" }));

            // A body that isn't JSON yields Success false instead of throwing.
            server.Answer = (method, route) => (200, "not json");
            var broken = await server.Serve(() => new BlobCorpusTokenService(account)).GetBlobCorpusReadTokenAsync();
            Assert.False(broken.Success);
        }
    }
}
