using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Search;
using mobile_handler.Domain.Models.Attributes;
using search_shared.SearchFullText;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;

namespace Meldaza.Tests.Main
{
    /// <summary>
    /// main_shared's services as SharedIOCContainerService registers them for a signed-in user.
    /// One collection: the container and the database path are static in the code under test.
    /// </summary>
    [Collection("main_shared")]
    public class MainServicesTests
    {
        /// <summary>
        /// Adds a note through INoteService with fresh ids and both dates set to now. Tests pass
        /// null as folderId where no folder matters.
        /// </summary>
        private static async Task<Note> AddNote(MainSession s, string folderId, string title)
        {
            var note = new Note { Id = Guid.NewGuid().ToString(), Title = title, NoteFolderId = folderId, CreationDate = DateTimeOffset.Now, LastUpdatedDate = DateTimeOffset.Now };
            return await s.Get<INoteService>().AddAsync(note);
        }

        /// <summary>
        /// Adds one page with SortOrder 1 and a new BlobImageId. The tests read the page's id and
        /// AlertId, not its image.
        /// </summary>
        private static async Task<NotePage> AddNotePage(MainSession s, string noteId)
        {
            var page = new NotePage { Id = Guid.NewGuid().ToString(), NoteId = noteId, SortOrder = 1, BlobImageId = Guid.NewGuid().ToString(), CreationDate = DateTimeOffset.Now, LastUpdatedDate = DateTimeOffset.Now };
            return await s.Get<INotePageService>().AddAsync(page);
        }

        [Fact]
        public async Task HomeListsEachCategoryWithItsCount()
        {
            using var s = new MainSession();
            var home = s.Get<ISharedMainPageService>();
            // The created folder's HomeItemId is what the notes below take as their NoteFolderId.
            var notes = await home.CreateHomeItem(new HomeItemDTO { Title = "Biology", HomeTypeDef = HomeItemType.NoteFolder });
            await home.CreateHomeItem(new HomeItemDTO { Title = "Words", HomeTypeDef = HomeItemType.CardFolder });
            await AddNote(s, notes.HomeItemId, "Cells");
            await AddNote(s, notes.HomeItemId, "Plants");

            var all = (await home.ListOfAllHomeItems()).ToList();
            Assert.Contains(all, i => i.Title == "Biology" && i.HomeTypeDef == HomeItemType.NoteFolder);
            Assert.Contains(all, i => i.Title == "Words" && i.HomeTypeDef == HomeItemType.CardFolder);

            var counts = (await home.ListOfHomeItemsCountPerCategory()).ToList();
            // Count entries are split by type and by the Recent and Deleted flags. The plain Note
            // entry holds the two notes.
            Assert.Equal(2, counts.Single(c => c.HomeTypeDef == HomeItemType.Note && !c.Recent && !c.Deleted).Count);
            // The card folder adds nothing to the Card count, since no card was put in it.
            Assert.Equal(0, counts.Single(c => c.HomeTypeDef == HomeItemType.Card).Count);
            // The single-type query agrees with the per-category list.
            Assert.Equal(2, await home.GetHomeItemCountPerCategory(HomeItemType.Note));

            // Sorted by title so the check does not depend on the service's listing order.
            var inFolder = (await home.ListOfHomeItemsInFolder(notes)).Select(i => i.Title).OrderBy(t => t);
            Assert.Equal(new[] { "Cells", "Plants" }, inFolder);
        }

        [Fact]
        public async Task AFolderIsRenamedMovedTrashedAndRestored()
        {
            using var s = new MainSession();
            var home = s.Get<ISharedMainPageService>();
            var science = await home.CreateHomeItem(new HomeItemDTO { Title = "Science", HomeTypeDef = HomeItemType.NoteFolder });
            var biology = await home.CreateHomeItem(new HomeItemDTO { Title = "Biology", HomeTypeDef = HomeItemType.NoteFolder });
            var cells = await AddNote(s, biology.HomeItemId, "Cells");

            Assert.True(await home.UpdateHomeItemTitle(biology, "Botany"));
            Assert.Equal("Botany", (await home.GetHomeItemById(biology.HomeItemId, HomeItemType.NoteFolder)).Title);

            // Success is an empty result, here and for the delete and restore below.
            Assert.Empty(await home.MoveListOfHomeItems(new[] { biology }, science.HomeItemId));
            Assert.Equal(science.HomeItemId, (await home.GetHomeItemParentFolder(biology)).HomeItemId);
            Assert.Contains(await home.ListOfHomeItemsInFolder(science), i => i.HomeItemId == biology.HomeItemId);

            // Deleting the folder takes it out of its parent's listing at once.
            Assert.Empty(await home.DeleteListOfHomeItems(new[] { biology }));
            Assert.DoesNotContain(await home.ListOfHomeItemsInFolder(science), i => i.HomeItemId == biology.HomeItemId);
            // The trash lists the folder's note; restoring it brings its folder back too.
            var trashed = Assert.Single(await home.ListOfDeletedHomeItems(), i => i.HomeItemId == cells.Id);

            // Restoring the note brings back its folder as well: the folder keeps both the move
            // into Science and the new title.
            Assert.Empty(await s.Get<ISharedTrashService>().RestoreAsync(new[] { trashed }));
            Assert.DoesNotContain(await home.ListOfDeletedHomeItems(), i => i.HomeItemId == cells.Id);
            var restored = await home.GetHomeItemById(cells.Id, HomeItemType.Note);
            Assert.Equal(biology.HomeItemId, (await home.GetHomeItemParentFolder(restored)).HomeItemId);
            Assert.Contains(await home.ListOfHomeItemsInFolder(science), i => i.HomeItemId == biology.HomeItemId && i.Title == "Botany");
        }

        /// <summary>
        /// FlashCardsCount is set by hand to match the cards added in the loop.
        /// </summary>
        private static async Task<(FlashCardFolder, List<FlashCard>)> AddDeck(MainSession s, int cards)
        {
            var folder = await s.Get<IFlashCardFolderService>().AddAsync(new FlashCardFolder { Id = Guid.NewGuid().ToString(), Title = "Deck", FlashCardsCount = cards, CreationDate = DateTimeOffset.Now, LastUpdatedDate = DateTimeOffset.Now });
            var list = new List<FlashCard>();
            for (int i = 0; i < cards; i++)
            {
                list.Add(await s.Get<IFlashCardService>().AddAsync(new FlashCard { Id = Guid.NewGuid().ToString(), FlashCardFolderId = folder.Id, CreationDate = DateTimeOffset.Now, LastUpdatedDate = DateTimeOffset.Now }));
            }
            return (folder, list);
        }

        [Fact]
        public async Task LeitnerMovesRightAnswersUpAndWrongOnesBack()
        {
            using var s = new MainSession();
            var (folder, cards) = await AddDeck(s, 3);
            var revision = s.Get<ISharedFlashCardRevisionService>();

            // Every new card starts in box 1.
            var session = (await revision.StartFlashCardForRevisionSession(folder.Id)).ToList();
            Assert.Equal(3, session.Count);
            Assert.All(session, c => Assert.Equal(1, c.SessionBox));

            Assert.True(await revision.RegisterFlashCardForRevisionToGoodAnswer(session[0].Id));
            Assert.True(await revision.RegisterFlashCardForRevisionToBadAnswer(session[1].Id));
            // The wrong answer leaves its card in box 1, which adds nothing to the percentage.
            // 0.25 / 3 gives 8.33, reported as 8.
            var score = await revision.GetFlashCardFolderStudyScore(folder.Id);
            Assert.Equal(8, score.ScorePercentage); // one card of three in box 2: 0.25 / 3
            Assert.Equal(1, score.GoodAnswerCount);
            Assert.True(await revision.EndFlashCardForRevisionSession(folder.Id));

            // Read back from IFlashCardService, so the box and sequence checked below are stored
            // values.
            var right = await s.Get<IFlashCardService>().GetByIdAsync(session[0].Id);
            var wrong = await s.Get<IFlashCardService>().GetByIdAsync(session[1].Id);
            Assert.Equal((2, "259"), (right.SessionBox, right.SessionSequence));
            Assert.Equal((1, "1"), (wrong.SessionBox, wrong.SessionSequence));

            // The unfinished session resumes with the one card not yet seen.
            var resumed = Assert.Single(await revision.StartFlashCardForRevisionSession(folder.Id));
            // The session resumes with the only card not answered before it ended.
            Assert.Equal(session[2].Id, resumed.Id);
            Assert.True(await revision.RegisterFlashCardForRevisionToGoodAnswer(resumed.Id));
            Assert.True(await revision.EndFlashCardForRevisionSession(folder.Id));

            // The next session starts at index 1, where the wrong card is due, and fills up to the
            // session size with the cards due at index 2.
            var next = (await revision.StartFlashCardForRevisionSession(folder.Id)).ToList();
            Assert.Equal(3, next.Count);
            // After a wrong answer the card stays in box 1 and is due again in the next session.
            Assert.Equal(1, next.Single(c => c.Id == session[1].Id).SessionBox);
        }

        [Fact]
        public async Task QuizScoreCountsRevisedCards()
        {
            using var s = new MainSession();
            var (folder, cards) = await AddDeck(s, 3);
            var revision = s.Get<ISharedFlashCardRevisionService>();

            Assert.True(await revision.UpdateFlashCardForQuizStatusToRevised(cards[0].Id));
            var score = await revision.GetFlashCardFolderQuizScore(folder.Id);
            // One revised card of three: 1 / 3 gives 33.3, reported as 33.
            Assert.Equal((33, 1, 3), (score.FolderQuizScore, score.GoodAnswerCount, score.TotalFolderCount));
            // The quiz offers only the two cards not yet revised.
            Assert.Equal(2, (await revision.GetFlashCardsForAQuizTest(folder.Id)).Count());

            Assert.True(await revision.ResetFlashCardQuizCompletely(folder.Id));
            Assert.Equal(0, (await revision.GetFlashCardFolderQuizScore(folder.Id)).FolderQuizScore);
        }

        [Fact]
        public async Task AReminderStoresItsAlertAndSchedulesTheNotification()
        {
            using var s = new MainSession();
            // The reminder needs a page, and a page needs a note. The note has no folder.
            var note = await AddNote(s, null, "Exam");
            var page = await AddNotePage(s, note.Id);
            // DateTime.Now has Local kind, so new DateTimeOffset(when) below carries the local
            // offset and stands for the same instant.
            var when = DateTime.Now.AddDays(2);
            var reminders = s.Get<ISharedReminderService>();

            // Setting the reminder creates an alert, links it to the page through AlertId, and
            // schedules one device notification under the alert's id.
            Assert.True(await reminders.SetNotePageReminder(page.Id, when));

            var alertId = (await s.Get<INotePageService>().GetByIdAsync(page.Id)).AlertId;
            var alert = await s.Get<IAlertService>().GetByIdAsync(alertId);
            Assert.Equal(PageTypeDef.NotePage, alert.PageType);
            var notification = Assert.Single(s.Platform.Notifications);
            Assert.Equal((alertId, MobileLocalNotificationType.AlertNotePage), (notification.Id, notification.Type));
            Assert.Equal(new DateTimeOffset(when), await reminders.GetNotePageReminder(page.Id));

            // Deleting clears the stored date and removes the notification with the same id from
            // the device.
            Assert.True(await reminders.DeleteNotePageReminder(page.Id));
            Assert.Null(await reminders.GetNotePageReminder(page.Id));
            Assert.Empty(s.Platform.Notifications);
        }

        [Fact]
        public async Task SearchFindsANoteByAWordOfItsPages()
        {
            using var s = new MainSession();
            // The titles hold none of the searched words. A match can only come from the indexed
            // page text.
            var photosynthesis = await AddNote(s, null, "Lesson 4");
            var revolution = await AddNote(s, null, "Lesson 5");
            var page1 = await AddNotePage(s, photosynthesis.Id);
            var page2 = await AddNotePage(s, revolution.Id);

            var engine = new FullTextSearchEngine();
            var box = new List<MarkerLine> { new MarkerLine { TopLeftX = 1, TopLeftY = 2, BottomRightX = 3, BottomRightY = 4 } };
            // The "N:" prefix marks the key as a note page, as SearchEnginesTests shows with
            // "N:note1".
            engine.AddDocument("N:" + page1.Id, new List<string> { "La photosynthèse des plantes vertes" }, box);
            engine.AddDocument("N:" + page2.Id, new List<string> { "La révolution française de 1789" }, box);
            engine.UpdateIndex();
            // The index is written where the search view expects it:
            // Documents/corpus/<UserId>.ind. SynchronisationSearchViewAsync below picks it up.
            var corpus = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "corpus");
            Directory.CreateDirectory(corpus);
            using (var file = File.Create(Path.Combine(corpus, s.UserId + ".ind")))
            {
                engine.SaveIndex(file);
            }

            await s.Get<ISharedSynchronisationService>().SynchronisationSearchViewAsync();
            // The unaccented keyword still matches "photosynthèse".
            var result = await s.Get<ISharedSearchService>().SearchDocuments(new SearchQueryDTO { Keywords = "photosynthese" }, CancellationToken.None);

            var found = Assert.Single(result.listIndexSearchResult);
            // The hit is the note that owns the page, not the page id that was indexed.
            Assert.Equal((photosynthesis.Id, HomeItemType.Note), (found.Id, found.Type));
            var tags = await s.Get<ISharedSearchService>().GetFoundTagWordsOfNotePage(page1.Id);
            // The page's tag keeps the box given at indexing: BottomRightX 3.
            Assert.Equal(3, tags.Single().Tags.Single().BottomRight.X);
        }
    }
}
