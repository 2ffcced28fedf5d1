/*
 * Shows the summary page after a flashcard study session and starts whatever the user chooses
 * next. OnInitializeAsync reads the score, correct count, deck and folder id from the navigation
 * parameters that FlashcardQuizViewModel sends, then asks the services for the deck's item count
 * and the per-session card limit. Starting a new session or closing goes back with keys that
 * FlashcardQuizViewModel checks on return. The quiz, progress chart, reminder and per-session
 * commands navigate forward or call FlashCardRevisionService. _keepCardPage, set by the close
 * command, tells OnNavigatedFromAsync whether leaving should end the revision session.
 */
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Mvvm;
using Meldaza.Views;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Revision;
using sync_shared.Services.OpenAPI.v1;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    public class FlashCardStudySessionViewModel : ViewModelBase
    {

        /// <summary>
        /// These keys are read in OnInitializeAsync. FlashcardQuizViewModel.CheckIfFinished adds
        /// the same keys as literal strings, so renaming one here means changing it there too.
        /// </summary>
        public const string ScoreParameterName = "Score";

        public const string FolderIdParameterName = "FolderId";

        public const string CorrectCountParameterName = "Count";


        public const string SessionCountParameterName = "SessionCount";

        public const string DeckParameterName = "Deck";

        public const string ShouldStartSessionParameter = "ShouldStartSession";

        public const string SessionMadeParameterName = "SessionMade";
        /// <summary>
        /// Used only by the per-session card limit calls; the other service calls use
        /// CurrentDeck.HomeItemId instead.
        /// </summary>
        private string _flashcardFolderId;
        private int _sessionMaxCard;
        /// <summary>
        /// Set by OnCloseCommand when the user answered the retake question. While it is true,
        /// OnNavigatedFromAsync neither adds Back nor ends the revision session.
        /// </summary>
        private bool _keepCardPage;

        public ICommand CloseCommand { get; }
        public ICommand NewSessionCommand { get; }
        public ICommand TakeQuizCommand { get; }
        public ICommand SetReviseNumberCommand { get; }
        public ICommand ProgressChartCommand { get; }
        public ICommand SetReminderCommand { get; }
        private int _currentCount;
        public int CurrentCount
        {
            get => _currentCount;
            set => SetProperty(ref _currentCount, value);
        }

        public int SessionMaxCard
        {
            get { return _sessionMaxCard; }
            set => SetProperty(ref _sessionMaxCard, value);
        }

        private HomeItemDTO _currentDeck;
        private int _score;
        private int _correctCount;
        private int _flashcardDeckCount;
        private bool _isCompleted;
        private bool _noSessionMadeYet;
        public HomeItemDTO CurrentDeck
        {
            get { return _currentDeck; }
            set => SetProperty(ref _currentDeck, value);
        }

        public int Score
        {
            get { return _score; }
            set => SetProperty(ref _score, value);
        }

        public int CorrectCount
        {
            get { return _correctCount; }
            set => SetProperty(ref _correctCount, value);
        }

        public int FlashcardDeckCount
        {
            get { return _flashcardDeckCount; }
            set => SetProperty(ref _flashcardDeckCount, value);
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
            set => SetProperty(ref _isCompleted, value);
        }

        /// <summary>
        /// This is the inverse of the SessionMade parameter. When it is false, a plain back
        /// navigation ends the revision session, and it is also reported to the study launch
        /// analytics.
        /// </summary>
        public bool NoSessionMadeYet { 
            get => _noSessionMadeYet;
            set => SetProperty(ref _noSessionMadeYet, value);
        }
        public FlashCardStudySessionViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            CloseCommand = new XCommand(OnCloseCommand);
            NewSessionCommand = new XCommand(OnNewSessionCommand);
            TakeQuizCommand = new XCommand(OnTakeQuizCommand);
            SetReviseNumberCommand = new XCommand(OnSetReviseNumberCommand);
            ProgressChartCommand = new XCommand(OnProgressChartCommand);
            SetReminderCommand = new XCommand(OnSetReminderCommand);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            _flashcardFolderId = parameters.GetValue<string>(FolderIdParameterName);
            NoSessionMadeYet = !parameters.GetValue<bool>(SessionMadeParameterName);
            Score = parameters.GetValue<int>(ScoreParameterName);
            CorrectCount = parameters.GetValue<int>(CorrectCountParameterName);
            CurrentDeck = parameters.GetValue<HomeItemDTO>(DeckParameterName);
            CurrentCount = parameters.GetValue<int>(SessionCountParameterName);
            // Counts the items MainPageService lists for the deck, so this is the number of
            // entries in that folder, not the number of cards in this session (that is
            // CurrentCount).
            FlashcardDeckCount = (await MainPageService.ListOfHomeItemsInFolder(CurrentDeck)).Count();
            var maxCard = await FlashCardRevisionService.GetMaxFlashCardForRevisionPerSession(_flashcardFolderId);
            // A folder with no stored limit shows 0.
            SessionMaxCard = maxCard ?? 0;
            // Only an exact 100 counts as complete; a score of 99 still makes the close command
            // ask about a retake.
            IsCompleted = Score == 100;
            if (IsCompleted)
            {
                AnalyticService.TrackStudyComplete();
            }
        }
        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // Pages opened from here can return with StartQuiz or StartStudySession. Rerunning the
            // matching command passes the request on, so a study session request goes back one
            // more step to the quiz page.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("StartQuiz"))
                {
                    await OnTakeQuizCommand();
                }
                else if (parameters.ContainsKey("StartStudySession"))
                {
                    await OnNewSessionCommand();
                }
            }
        }

        protected override async Task OnNavigatedFromAsync(INavigationParameters parameters)
        {
            // Runs only on a back navigation that carries none of Quiz, StartStudySession or Back,
            // and only while _keepCardPage is false. The close command's completed path already
            // sends Back, so this branch handles backs that were not made through these commands.
            if (parameters.GetNavigationMode() == NavigationMode.Back && !_keepCardPage && !parameters.ContainsKey("Quiz") && !parameters.ContainsKey("StartStudySession") && !parameters.ContainsKey("Back"))
            {
                // Back is the key FlashcardQuizViewModel checks on a back arrival; it makes that
                // page go back once more instead of reloading its cards.
                parameters.Add("Back", true);
                if (!NoSessionMadeYet)
                {
                    // The session is ended only if one was made.
                    await FlashCardRevisionService.EndFlashCardForRevisionSession(CurrentDeck.HomeItemId);
                }
            }
            await base.OnNavigatedFromAsync(parameters);
        }

        private async Task<Task<INavigationResult>> OnCloseCommand()
        {
            // Stays default when the deck is complete; in that case the short-circuit tests below
            // never read it.
            BlockingBase.AsyncResult<bool> result = default;
            if (!IsCompleted)
            {
                result = await MessagesService.Question("Closing Session", $"This Flashcard deck was not complete. Do you want to retake it during this session?", "Yes", "No");
            }
            // Example: with a score of 80, answering either Yes or No gives true, so the session
            // survives the leave. A completed deck or a failed question gives false.
            _keepCardPage = !IsCompleted && result.Success;
            // There are three exits. Complete or no answer sends Back and Score, so the quiz page
            // closes as well. No sends only Score, and Yes sends nothing. In the last two cases
            // FlashcardQuizViewModel is reached without Back, so it reloads its cards.
            if(IsCompleted || !result.Success)
            {
                var parameters = new NavigationParameters { { "Back", true }, { ScoreParameterName, Score } };
                return NavigationService.GoBackAsync(parameters);
            }else if(result.Success && !result.Result)
            {
                var parameters = new NavigationParameters { { ScoreParameterName, Score } };
                return NavigationService.GoBackAsync(parameters);
            }
            return NavigationService.GoBackAsync();
        }

        private Task OnNewSessionCommand()
        {
            // StartStudySession makes FlashcardQuizViewModel reload a study session on return, and
            // it also makes OnNavigatedFromAsync skip ending the session.
            var parameters = new NavigationParameters { { "StartStudySession", true } };
            AnalyticService.TrackStudyLaunch(NoSessionMadeYet, Score);
            return NavigationService.GoBackAsync(parameters);
        }

        private async Task OnTakeQuizCommand()
        {
             AnalyticService.TrackQuizLaunch(false, Score);
            // FlashcardQuizViewModel only checks that the Quiz key is present, so the quiz starts
            // whatever its value.
            var parameters = new NavigationParameters() { { FlashcardQuizViewModel.QuizParameterName, true }, { FlashcardQuizViewModel.HomeItemParameterName, CurrentDeck } };
            await NavigationService.NavigateAsync(nameof(FlashcardQuizViewModel), parameters, null, true);
        }

        private async Task OnSetReviseNumberCommand()
        {
            var (count, success) = await ReviseNumberPopupPage.Show(PopupNavigationService, _flashcardFolderId, SessionMaxCard);
            // The clamp runs before the success check, so 0 or -2 becomes 1. A null count compares
            // false, passes through unchanged and becomes 0 at GetValueOrDefault below.
            count = count < 1 ? 1 : count;
            if (success)
            {
                var setResult = await FlashCardRevisionService.SetFlashCardsForRevisionPerSession(_flashcardFolderId, count);
                if (!setResult.Success)
                {
                    await MessagesService.Alert("Unable to change Flashcard's revision per Session", "Message");
                }
                else
                {
                    // The displayed limit changes only after the service accepts the new value.
                    SessionMaxCard = count.GetValueOrDefault();
                }
            }
        }

        private Task OnProgressChartCommand()
        {
            AnalyticService.TrackStudyChart(false);
            // Quiz carries IsCompleted as its value. DeckId reads the backing field, which holds
            // the same deck as CurrentDeck.
            var parameters = new NavigationParameters { { "Quiz", IsCompleted }, { "DeckId", _currentDeck.HomeItemId } };
            return NavigationService.NavigateAsync(nameof(FlashCardProgressChartViewModel), parameters, true, true);
        }

        private async Task OnSetReminderCommand()
        {
            // If the fetch fails, the command ends silently without showing a popup.
            var result = await FlashCardRevisionService.GetNotificationDay(CurrentDeck.HomeItemId);
            if (result.Success)
            {
                DateTime dateTime;
                if (result.Result != null)
                {
                    // The picker starts at the clock time of the stored DateTimeOffset; without a
                    // stored day it opens at the current local time.
                    dateTime = result.Result.Value.DateTime;
                }
                else
                {
                    dateTime = DateTime.Now;
                }
                var selectedDate = await ReminderDatePopupPage.Show(dateTime, PopupNavigationService);
                // A null selection means the popup was dismissed, so nothing is saved.
                if (selectedDate != null)
                {
                    var setResult = await FlashCardRevisionService.SetNotificationDay(CurrentDeck.HomeItemId, selectedDate.Value);
                    if (!setResult.Success)
                    {
                        await MessagesService.Alert("Unable to change Flashcard's reminder day", "Message");
                    }
                }
            }
        }
    }


}
