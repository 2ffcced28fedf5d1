/*
 * Runs a pass over a flashcard deck or folder in one of two modes: a quiz (the Quiz key is
 * present) or a revision study session started through FlashCardRevisionService. Cards load into
 * Files on initialization and again when the page is returned to. CurrentCardIndex advances as
 * each Ok or Wrong answer is recorded through the service. When the index reaches the card count,
 * CheckIfFinished opens the quiz result page or FlashCardStudySessionViewModel with the score. The
 * screen is locked to landscape while cards are shown and set back to portrait on the exit paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Mvvm;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Services;
using Meldaza.Views;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Revision;
using sync_shared.Services.OpenAPI.v1;
using Xamarin.Forms;
using Prism.Common;

namespace Meldaza.ViewModels
{
    public class FlashcardQuizViewModel : ViewModelBase
    {
        /// <summary>
        /// FlashCardStudySessionViewModel sends Item and Quiz under these same literal values and
        /// reads Back.
        /// </summary>
        public const string HomeItemParameterName = "Item";
        public const string BackToDetailsParameterName = "Back";
        public const string QuizParameterName = "Quiz";
        public FlashcardQuizViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            CloseCommand = new XCommand(OnCloseCommand);
            OkCommand = new XCommand<FlashCardRevisionViewModel>(OnOkCommand);
            WrongCommand = new XCommand<FlashCardRevisionViewModel>(OnWrongCommand);
            BackCommand = new XCommand(OnBackCommand);
        }

        public ICommand BackCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand WrongCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand NewItemCommand { get; }

        private ObservableCollection<FlashCardRevisionViewModel> _files;

        public ObservableCollection<FlashCardRevisionViewModel> Files
        {
            get => _files;
            set => SetProperty(ref _files, value);
        }

        private HomeItemDTO _folderItem;
        /// <summary>
        /// This is the index of the card being answered. It equals Files.Count once every card is
        /// answered, which is the finished condition.
        /// </summary>
        private int _currentCardIndex = 0;

        public int CurrentCardIndex
        {
            get => _currentCardIndex;
            set => SetProperty(ref _currentCardIndex, value);
        }
        /// <summary>
        /// Set from the Quiz key at initialization. A later return carrying Quiz can only switch it
        /// on, never off.
        /// </summary>
        private bool _isQuiz;
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            _folderItem = parameters.GetValue<HomeItemDTO>(HomeItemParameterName);
            _isQuiz = parameters.ContainsKey(QuizParameterName);
            // Any other item type, or no item at all, leaves Files null and loads no cards.
            if (_folderItem != null && (_folderItem.HomeTypeDef == main_shared.ModelsDTO.Attributes.HomeItemType.FlashCardFolder || _folderItem.HomeTypeDef == main_shared.ModelsDTO.Attributes.HomeItemType.FlashCardDeck))
            {
                if (_isQuiz)
                {
                    await GetQuizFlashcards();
                }
                else
                {
                    await GetQuizStudySessionFlashcards();
                }
            }
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // The study summary adds Back when it is closed, so this page goes back too
                // instead of reloading.
                if (parameters.ContainsKey(BackToDetailsParameterName))
                {
                    await NavigationService.GoBackAsync();
                }
                else
                {
                    // Otherwise the page restarts: the load methods reload the cards and reset the
                    // index to 0.
                    if (parameters.ContainsKey(QuizParameterName))
                    {
                        _isQuiz = true;
                    }
                    if (_isQuiz)
                    {
                        await GetQuizFlashcards();
                    }
                    else
                    {
                        await GetQuizStudySessionFlashcards();
                    }
                }
            }
        }

        private async Task OnBackCommand()
        {
            // Portrait is restored before the session ends and the page leaves, so the previous
            // page does not inherit the landscape lock.
            DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Portrait);
            await FlashCardRevisionService.EndFlashCardForRevisionSession(_folderItem.HomeItemId);
            await NavigationService.GoBackAsync();
        }

        private async Task OnOkCommand(FlashCardRevisionViewModel item)
        {
            await RegisterResult(item, true);

        }
        private async Task OnWrongCommand(FlashCardRevisionViewModel item)
        {
            await RegisterResult(item, false);
        }

        private async Task RegisterResult(FlashCardRevisionViewModel item, bool affirmative)
        {
            bool alreadyChangedLastResult = false;
            // The question is asked for every card except the last. With 5 cards it appears at
            // indexes 0 to 3 and not at 4.
            if (CurrentCardIndex != Files.Count - 1)
            {
                bool alternate = false;
                // The callback sets alternate. Answering Yes skips recording. A result other than
                // Yes, with alternate set, runs the close command and records nothing.
                var result = await MessagesService.Question("Last Session", "You already made this card during your last session do you want to change your last answer?", "Yes", "No", (r) => { alternate = r; });
                if (result.Success && result.Result)
                {
                    alreadyChangedLastResult = true;
                }
                else if (alternate)
                {
                    CloseCommand.Execute(null);
                    return;
                }
            }
            // Recording takes two service calls in order. If either fails, an alert is shown and
            // the index stays put, so the same card is answered again.
            if (!alreadyChangedLastResult)
            {
                // In quiz mode the answer only sets the card's quiz status, so wrong taps never
                // lower revision data.
                var result = await FlashCardRevisionService.ChangeLearnAndRevision(_folderItem.HomeItemId, item.Id, affirmative);
                if (result.Success)
                {
                    var revisionResult = await FlashCardRevisionService.RegisterRevision(_folderItem.HomeItemId, _isQuiz);
                    if (revisionResult.Success)
                    {
                        // The index advances only after both calls succeed, and then the code
                        // checks whether that was the last card.
                        CurrentCardIndex++;
                        await CheckIfFinishedWithStudyScore();
                    }
                    else
                    {
                        await MessagesService.Alert("Unable to update Study Score", "Message");
                    }
                }
                else
                {
                    await MessagesService.Alert("Unable to update Revision", "Message");
                }
            }
            else
            {
                // A Yes to the question advances to the next card without any service call.
                CurrentCardIndex++;
                await CheckIfFinishedWithStudyScore();
            }
        }

        /// <summary>
        /// The study summary receives the folder's study score and the session's good answers.
        /// </summary>
        private async Task CheckIfFinishedWithStudyScore()
        {
            // In quiz mode no score is fetched, so both values fall back to 0; a null score from
            // the service also gives 0 for both.
            var studyScore = _isQuiz ? null : await FlashCardRevisionService.GetFlashCardFolderStudyScore(_folderItem.HomeItemId);
            await CheckIfFinished(studyScore?.ScorePercentage ?? 0, studyScore?.GoodAnswerCount ?? 0);
        }

        private async Task OnCloseCommand()
        {
            // Quiz mode leaves at once. Study mode uses the resume popup to ask what to do with
            // the unfinished session.
            if (_isQuiz)
            {
                DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Portrait);
                await NavigationService.GoBackAsync();
            }
            else
            {
                DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Portrait);
                // The popup gets the card total and the current index, for example 10 and 4 after
                // four cards have been answered.
                var answer = await ResumeSessionPopupPage.Show(_files.Count, CurrentCardIndex, PopupNavigationService);
                // Quit keeps the user on this page, so landscape is locked again after the
                // portrait switch above.
                if (answer == ResumeSessionReturn.Quit)
                {
                    DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Landscape);
                }
                else
                {
                    // End and Close end the revision session before leaving; any other answer
                    // leaves with the session still open.
                    if (answer == ResumeSessionReturn.End || answer == ResumeSessionReturn.Close)
                    {
                        await FlashCardRevisionService.EndFlashCardForRevisionSession(_folderItem.HomeItemId);
                    }
                    await NavigationService.GoBackAsync();
                }
            }
        }

        /// <summary>
        /// Restores portrait whenever the page is destroyed, which covers exits that skip the
        /// commands.
        /// </summary>
        protected override void OnDestroy()
        {
            DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Portrait);
        }

        /// <summary>
        /// Runs on the main thread because it navigates. Files being null counts as finished.
        /// </summary>
        private Task CheckIfFinished(int score = 0, int correctAnswers = 0, string folder = null)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                // With 3 cards, the third recorded answer raises the index to 3 and navigation
                // starts. Any smaller index does nothing.
                if (CurrentCardIndex == Files?.Count || Files == null)
                {
                    var navigationParameter = new NavigationParameters();
                    DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Portrait);
                    if (_isQuiz)
                    {
                        // The result page receives only the deck item.
                        navigationParameter.Add(HomeItemParameterName, _folderItem);
                        NavigationService.NavigateAsync(nameof(FlashcardQuizResultViewModel), navigationParameter, true, true);
                    }
                    else
                    {
                        // These literal keys match the constants FlashCardStudySessionViewModel
                        // reads. SessionMade true makes that page end the session when it is left
                        // by a plain back navigation.
                        navigationParameter.Add("Score", score);
                        navigationParameter.Add("Count", correctAnswers);
                        // No call shown passes folder, so this falls back to the deck's own id.
                        navigationParameter.Add("FolderId", folder ?? _folderItem.HomeItemId);
                        // This is the number of cards loaded for the session, not the number of
                        // answers given.
                        navigationParameter.Add("SessionCount", Files?.Count());
                        navigationParameter.Add("SessionMade", true);
                        navigationParameter.Add("Deck", _folderItem);
                        NavigationService.NavigateAsync(nameof(FlashCardStudySessionViewModel), navigationParameter, true, true);
                    }
                    // Raised only when the pass has finished, once for either mode.
                    ModelChangeNotifier.NotifyRootFolderChanged();
                }
            });
        }

        /// <summary>
        /// Resets to the first card. An empty quiz list, or none (the deck is not found), goes
        /// straight to the finished check, which navigates to the result page at once.
        /// </summary>
        private async Task GetQuizFlashcards()
        {
            // Resetting before the fetch means a reload after returning starts again from the
            // first card.
            CurrentCardIndex = 0;
            var flashCards = await FlashCardRevisionService.GetFlashCardsForAQuizTest(_folderItem.HomeItemId);
            if (flashCards == null || flashCards.Count() == 0)
            {
                // Files is set before the check, so its null or zero count decides the finish. No
                // landscape lock is applied on this path.
                Files = flashCards?.Select(f => new FlashCardRevisionViewModel(f)).AsObservable();
                await CheckIfFinished();
            }
            else
            {
                DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Landscape);
                Files = flashCards.Select(f => new FlashCardRevisionViewModel(f)).AsObservable();
            }
        }

        private async Task GetQuizStudySessionFlashcards()
        {
            CurrentCardIndex = 0;
            // Every load, including a reload on returning, calls StartFlashCardForRevisionSession
            // again.
            var flashCards = await FlashCardRevisionService.StartFlashCardForRevisionSession(_folderItem.HomeItemId);
            Files = flashCards.Select(f => new FlashCardRevisionViewModel(f)).AsObservable();
            // Landscape is locked whatever the number of cards.
            DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Landscape);
        }

        /// <summary>
        /// Wraps one FlashCardRevisionDTO for binding. Every property reads through to the DTO, so
        /// the DTO holds every value.
        /// </summary>
        public class FlashCardRevisionViewModel : BindableBase
        {
            private readonly FlashCardRevisionDTO _dto;

            public FlashCardRevisionViewModel(FlashCardRevisionDTO dto)
            {
                _dto = dto;
            }
            public string Id => _dto.Id;

            public DateTimeOffset CreationDate => _dto.CreationDate;

            public int PagesCount => _dto.PagesCount;

            public int? ColorValue => _dto.ColorValue;

            public int RevisionScore => _dto.RevisionScore;

            public string GeoLocation => _dto.GeoLocation;

            public double? Latitude => _dto.Latitude;

            public double? Longitude => _dto.Longitude;

            public DateTimeOffset? DeletedDate => _dto.DeletedDate;

            public DateTimeOffset LastUpdatedDate => _dto.LastUpdatedDate;

            public string FlashCardFolderId => _dto.FlashCardFolderId;

            public int SessionBox => _dto.SessionBox;

            public string SessionSequence => _dto.SessionSequence;

            /// <summary>
            /// This is the only writable property. It writes into the DTO and raises a change only
            /// when the new value differs.
            /// </summary>
            public bool SessionViewed
            {
                get => _dto.SessionViewed;
                set
                {
                    if (_dto.SessionViewed != value)
                    {
                        _dto.SessionViewed = value;
                        RaisePropertyChanged();
                    }
                }
            }

            public IEnumerable<FlashCardPageDTO> FlashCardsPages => _dto.FlashCardsPages;

            /// <summary>
            /// FrontPage and BackPage return the first page whose IsBack is false or true
            /// respectively. Both are null when there are no pages or none match.
            /// </summary>
            public FlashCardPageDTO FrontPage => FlashCardsPages?.FirstOrDefault(x => !x.IsBack);
            public FlashCardPageDTO BackPage => FlashCardsPages?.FirstOrDefault(x => x.IsBack);

        }

    }
}
