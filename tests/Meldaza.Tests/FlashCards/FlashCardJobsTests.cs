using DryIoc;
using main_shared.Domain.Services;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Host.Platform;
using Meldaza.Tests.App;
using Meldaza.Tests.Server;
using Meldaza.ViewModels;
using Meldaza.ViewModels.GeneralPopups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Meldaza.Domain.Handlers;

namespace Meldaza.Tests.FlashCards
{
    /// <summary>
    /// The flash card jobs as a signed-in user does them: a deck of scanned flash cards opened from the
    /// main page, studied, quizzed and acted on through the deck pages' view models.
    /// </summary>
    [Collection("server")]
    public class FlashCardJobsTests
    {
        private readonly StandIn _server;

        public FlashCardJobsTests(StandIn server) => _server = server;

        private static T Service<T>() => BlockingBase.GetContainerService().Resolve<T>();

        /// <summary>Scans <paramref name="count"/> flash cards of two pages (front, back) through the camera.</summary>
        private static void ScanCards(SignedInApp app, int count)
        {
            app.Run(app.Vm<MainViewModel>().ScanCommand);
            app.Run(app.Popup<TutorialPopupViewModelBase>().CloseCommand); // the scan tutorial
            var folder = Directory.CreateDirectory(Path.Combine(app.Home, "flash")).FullName;
            string Page(int id) => $"{{\"page\":{{\"paperID\":1,\"paperName\":\"FLASH\",\"pageID\":{id},\"filename\":\"page{id}.png\",\"width\":60,\"height\":80}}}}";
            string Card(int n) => $"{{\"document\":{{\"appID\":6,\"appName\":\"Flashcards\",\"category\":\"Flashcards\",\"title\":\"Card {n}\",\"titleID\":1,\"color\":\"blue\",\"colorID\":1,\"actionbox\":false,\"overwrite\":false,\"landscape\":false,\"pages\":[{Page(2 * n - 1)},{Page(2 * n)}]}}}}";
            File.WriteAllText(Path.Combine(folder, "oxfordtags.json"),
                $"{{\"IDSession\":1,\"session\":[{string.Join(",", Enumerable.Range(1, count).Select(Card))}]}}");
            for (int i = 1; i <= 2 * count; i++)
                File.WriteAllBytes(Path.Combine(folder, $"page{i}.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"));
            var camera = (FileCameraService)Service<ICameraPlatformService>();
            var scanned = camera.Scan(folder);
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (!scanned.IsCompleted && DateTime.UtcNow < deadline) app.Settle();
            Assert.True(scanned.Result);
            app.CloseAllPopups();
            // The main page lists the new flash cards when it shows again.
            app.Run(app.Vm<MainViewModel>().UserProfileCommand);
            app.Back();
        }

        /// <summary>From the main page's flash cards (a folder per colour) to the scanned cards' folder and its deck.</summary>
        private static FlashcardDeckViewModel OpenDeck(SignedInApp app)
        {
            app.Run(app.Vm<MainViewModel>().Items.Single(i => i.HomeTypeDef == HomeItemType.FlashcardsRootFolder).ItemTappedCommand);
            app.Run(app.Vm<FlashcardFolderDetailViewModel>().Items.Single(i => i.HomeTypeDef == HomeItemType.FlashCardFolder).ItemTappedCommand);
            app.Run(app.Vm<FlashcardFolderDetailViewModel>().Items.Single(i => i.HomeTypeDef == HomeItemType.FlashCardDeck).ItemTappedCommand);
            return app.Vm<FlashcardDeckViewModel>();
        }

        [Fact]
        public void A_deck_is_studied_then_quizzed_and_the_scores_come_back()
        {
            using var app = new SignedInApp(_server, "flo@example.org");
            ScanCards(app, 3);
            var deck = OpenDeck(app);
            Assert.Equal(3, deck.Items.Count);

            app.Run(deck.StudySessionCommand);
            app.Run(app.Popup<TutorialPopupViewModelBase>().CloseCommand); // the flash card tutorial
            var summary = app.Vm<FlashCardStudySessionViewModel>();
            Assert.True(summary.NoSessionMadeYet);
            Assert.Equal(3, summary.SessionMaxCard);

            // Session size: more than the deck holds is refused, two is kept for the sessions.
            app.Run(summary.SetReviseNumberCommand);
            var size = app.Popup<SetReviseNumberPopupViewModel>();
            size.FlashCardCount = "4";
            Assert.True(size.ShowValidationMessage);
            size.FlashCardCount = "2";
            app.Run(size.AcceptCommand);
            Assert.Equal(2, summary.SessionMaxCard);

            app.Run(summary.NewSessionCommand);
            var quiz = app.Vm<FlashcardQuizViewModel>();
            Assert.Equal(2, quiz.Files.Count);
            app.Run(quiz.OkCommand, quiz.Files[0]);
            app.Answer(false); // not the last card: keep this answer
            app.Run(quiz.WrongCommand, quiz.Files[1]);
            summary = app.Vm<FlashCardStudySessionViewModel>();
            Assert.False(summary.NoSessionMadeYet);
            Assert.Equal(1, summary.CorrectCount);
            Assert.Equal(8, summary.Score); // one card of three in box 2: 0.25 / 3

            app.Run(summary.TakeQuizCommand);
            quiz = app.Vm<FlashcardQuizViewModel>();
            Assert.Equal(3, quiz.Files.Count);
            for (int i = 0; i < 3; i++)
            {
                app.Run(quiz.OkCommand, quiz.Files[i]);
                if (i < 2) app.Answer(false);
            }
            var result = app.Vm<FlashcardQuizResultViewModel>();
            Assert.Equal(100, result.Score.FolderQuizScore);
            Assert.Empty(app.Errors);
        }

        [Fact]
        public void A_quiz_scores_the_share_of_cards_answered_right()
        {
            using var app = new SignedInApp(_server, "s27-quiz@example.com");
            ScanCards(app, 5);
            var deck = OpenDeck(app);
            app.Run(deck.QuizModeCommand);
            app.Run(app.Popup<TutorialPopupViewModelBase>().CloseCommand);
            var quiz = app.Vm<FlashcardQuizViewModel>();
            for (int i = 0; i < 5; i++)
            {
                app.Run(i % 2 == 0 ? quiz.OkCommand : quiz.WrongCommand, quiz.Files[i]);
                if (i < 4) app.Answer(false);
            }
            Assert.Equal(60, app.Vm<FlashcardQuizResultViewModel>().Score.FolderQuizScore);
            Assert.Empty(app.Errors);
        }

        [Fact]
        public void An_interrupted_study_session_resumes_with_the_cards_not_answered_yet_and_its_score_is_the_days()
        {
            using var app = new SignedInApp(_server, "flick@example.org");
            ScanCards(app, 3);
            var deck = OpenDeck(app);
            app.Run(deck.StudySessionCommand);
            app.Run(app.Popup<TutorialPopupViewModelBase>().CloseCommand);
            app.Run(app.Vm<FlashCardStudySessionViewModel>().NewSessionCommand);
            var quiz = app.Vm<FlashcardQuizViewModel>();
            Assert.Equal(3, quiz.Files.Count);
            var answered = quiz.Files[0].Id;
            app.Run(quiz.OkCommand, quiz.Files[0]);
            app.Answer(false);

            // Closed after one card: the popup tells 1/3 reviewed; Resume leaves the session open.
            app.Run(quiz.CloseCommand);
            Assert.Contains("1/3", app.Print());
            app.Tap("button [Resume]");
            Assert.Same(deck, app.Vm<FlashcardDeckViewModel>());

            app.Run(deck.StudySessionCommand);
            app.Run(app.Vm<FlashCardStudySessionViewModel>().NewSessionCommand);
            quiz = app.Vm<FlashcardQuizViewModel>();
            Assert.Equal(2, quiz.Files.Count);
            Assert.DoesNotContain(quiz.Files, f => f.Id == answered);

            // Finished: the session's score (three cards in box 2) is today's on the chart.
            app.Run(quiz.OkCommand, quiz.Files[0]);
            app.Answer(false);
            app.Run(quiz.OkCommand, quiz.Files[1]);
            var summary = app.Vm<FlashCardStudySessionViewModel>();
            Assert.Equal(25, summary.Score);
            app.Run(summary.ProgressChartCommand);
            var chart = app.Vm<FlashCardProgressChartViewModel>();
            Assert.Equal(25, chart.Progressions[0].Data[(int)DateTime.Today.DayOfWeek].Porcentage);
            // Last month's first week (in the first days of last month) is not this week.
            chart.SelectedTabIndex = 2;
            app.Run(chart.TabSelectedCommand);
            Assert.Equal(0, chart.Progressions[2].Data[0].Porcentage);
            Assert.Empty(app.Errors);
        }

        /// <summary>A deck's reminder (set now, so it fires at once), tapped in the device's notifications, opens the deck's folder.</summary>
        [Fact]
        public void A_decks_reminder_tapped_opens_the_decks_folder()
        {
            using var app = new SignedInApp(_server, "s30-remind@example.com");
            ScanCards(app, 1);
            var deck = OpenDeck(app);
            app.Run(deck.StudySessionCommand);
            app.Run(app.Popup<TutorialPopupViewModelBase>().CloseCommand);
            app.Run(app.Vm<FlashCardStudySessionViewModel>().SetReminderCommand);
            app.Run(app.Popup<ReminderPopupViewModel>().OkCommand);
            app.Back(); // the summary, back to the deck
            app.TapNotification("You have a reminder");
            // The deck's folder, as the notification centre's entry opens it, and its deck from there.
            var folder = app.Vm<FlashcardFolderDetailViewModel>();
            Assert.Equal(deck.CurrentDeck.HomeItemId, folder.CurrentFolder.HomeItemId);
            app.Run(folder.Items.Single(i => i.HomeTypeDef == HomeItemType.FlashCardDeck).ItemTappedCommand);
            Assert.Equal(deck.CurrentDeck.HomeItemId, app.Vm<FlashcardDeckViewModel>().CurrentDeck.HomeItemId);
            Assert.Empty(app.Errors);
        }

        /// <summary>Taps the option of the options sheet on top with this title.</summary>
        private static void Pick(SignedInApp app, string title)
        {
            IEnumerable<Element> Views(Element e) => new[] { e }.Concat(e.LogicalChildren.SelectMany(Views));
            var sheet = PopupNavigation.Instance.PopupStack.Last();
            app.Run(Views(sheet).OfType<Button>().Single(b => b.Text == title).Command);
        }

        [Fact]
        public async Task A_card_is_switched_to_revised_the_deck_reset_from_its_menu_and_quizzed_again()
        {
            using var app = new SignedInApp(_server, "flint@example.org");
            ScanCards(app, 2);
            var deck = OpenDeck(app);
            var revision = Service<ISharedFlashCardRevisionService>();
            var card = deck.Items[0];

            app.Run(deck.SwitchRevisionStateCommand, card);
            Assert.True(card.IsFlashCardRevisted);
            Assert.Equal(50, (await revision.GetFlashCardFolderQuizScore(deck.CurrentDeck.HomeItemId)).FolderQuizScore);

            app.Run(deck.OptionsCommand);
            Pick(app, "Reset status flashcard");
            app.Answer(true);
            Assert.False(card.IsFlashCardRevisted);
            Assert.Equal(0, (await revision.GetFlashCardFolderQuizScore(deck.CurrentDeck.HomeItemId)).FolderQuizScore);

            // The card's menu shares it as a PDF of its two pages.
            app.Run(deck.ItemOptionsCommand, card);
            Pick(app, "Share as PDF");
            var pdf = Assert.Single(Directory.GetFiles(Path.Combine(app.Home, "Documents", "exportpdf"), "*.pdf"));
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));

            // The deck's quiz mode quizzes the cards again (a quiz, not a study session).
            app.Run(deck.QuizModeCommand);
            app.Run(app.Popup<TutorialPopupViewModelBase>().CloseCommand);
            var quiz = app.Vm<FlashcardQuizViewModel>();
            Assert.Equal(2, quiz.Files.Count);
            app.Run(quiz.OkCommand, quiz.Files[0]);
            app.Answer(false);
            app.Run(quiz.OkCommand, quiz.Files[1]);
            Assert.Equal(100, app.Vm<FlashcardQuizResultViewModel>().Score.FolderQuizScore);
            Assert.Empty(app.Errors);
        }

        /// <summary>A card moved: no new top-level folder from the root, and a deck, listed in its folder, is no destination.</summary>
        [Fact]
        public void A_card_is_moved_only_into_a_folder()
        {
            using var app = new SignedInApp(_server, "s38-move@example.com");
            ScanCards(app, 1);
            var deck = OpenDeck(app);
            deck.Items[0].IsSelected = true;
            app.Run(deck.MoveItemsCommand);
            var move = app.Popup<MoveItemPopupViewModel>();
            Assert.False(move.CanCreateFolder);
            app.Run(move.Items.Single().ItemTappedCommand, move.Items.Single());
            var folder = move.Title;
            var listed = move.Items.Single(i => i.HomeTypeDef == HomeItemType.FlashCardDeck);
            app.Run(listed.ItemTappedCommand, listed);
            Assert.Equal(folder, move.Title);
            Assert.Empty(app.Errors);
        }

        /// <summary>A card's menu switches its state, its row shows it, and the dot turns it back.</summary>
        [Fact]
        public async Task A_card_switched_from_its_menu_shows_its_new_state_and_the_dot_turns_it_back()
        {
            using var app = new SignedInApp(_server, "s30-switch@example.com");
            ScanCards(app, 1);
            var deck = OpenDeck(app);
            var card = deck.Items[0];
            app.Run(deck.ItemOptionsCommand, card);
            Pick(app, "Switch state");
            app.Answer(true);
            Assert.True(card.IsFlashCardRevisted);
            app.Run(deck.SwitchRevisionStateCommand, card);
            Assert.False(card.IsFlashCardRevisted);
            Assert.Equal(0, (await Service<ISharedFlashCardRevisionService>().GetFlashCardFolderQuizScore(deck.CurrentDeck.HomeItemId)).FolderQuizScore);
            Assert.Empty(app.Errors);
        }
    }
}
