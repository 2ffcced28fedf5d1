/*
 * Shows the quiz score of a flashcard folder and leads the user either back into the quiz or out
 * of it. Initialization locks the screen to portrait, fetches the score for the folder passed
 * under Item, and sets NotCompleted unless the score is exactly 100. A score of exactly 100 is
 * also tracked as a completed quiz. Every exit is a back navigation: closing returns Back, while
 * restarting and improving return StayInQuizPage, and restart first resets the folder's quiz.
 */
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Revision;
using Meldaza.Helpers;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    public class FlashcardQuizResultViewModel : ViewModelBase
    {
        public const string ItemParameterName = "Item";
        public const string StayInQuizPage = "StayInQuizPage";

        private HomeItemDTO _folderItem;

        public FlashcardQuizResultViewModel(INavigationService navigationService, IEventAggregator eventAggregator = null) : base(navigationService, eventAggregator)
        {
            CloseCommand = new XCommand(OnCloseCommand);
            ImproveScoreCommand = new XCommand(OnImproveScoreCommand);
            RestartCommand = new XCommand(OnRestartCommand);
            
        }
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            Xamarin.Forms.DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Portrait);
            _folderItem = parameters.GetValue<HomeItemDTO>(ItemParameterName);
            Score = await FlashCardRevisionService.GetFlashCardFolderQuizScore(_folderItem.HomeItemId);
            // Only exactly 100 counts as complete, so a score of 99 leaves NotCompleted true and
            // no completion is tracked.
            NotCompleted = !(Score.FolderQuizScore == 100);

            if (Score.FolderQuizScore == 100)
            {
                AnalyticService.TrackQuizComplete();
            }
        }

        protected override async Task OnNavigatedFromAsync(INavigationParameters parameters)
        {
            // If neither key was supplied, Back is added here, so every back navigation leaving
            // this page carries StayInQuizPage or Back.
            if (parameters.GetNavigationMode()==NavigationMode.Back &&
                !parameters.ContainsKey(StayInQuizPage) &&
                !parameters.ContainsKey("Back"))
            {
                (parameters as INavigationParameters).Add("Back", true);
            }

            await base.OnNavigatedFromAsync(parameters);
        }

        

        public ICommand CloseCommand { get; }
        public ICommand ImproveScoreCommand { get; }
        public ICommand RestartCommand { get; }

        private QuizScoreDTO _score;
        private bool _notCompleted;

        public QuizScoreDTO Score { get => _score; set => SetProperty(ref _score, value); }
        /// <summary>
        /// Score less than 100 %
        /// </summary>
        public bool NotCompleted { get => _notCompleted; set => SetProperty(ref _notCompleted , value); }

        private Task OnCloseCommand()
        {
            var nav = new NavigationParameters {{"Back", true}};

            return NavigationService.GoBackAsync(nav);
        }

        /// <summary>
        /// The reset is called before the back navigation. TrackQuizLaunch gets false here and true
        /// in OnImproveScoreCommand, with the current score in both cases.
        /// </summary>
        private Task OnRestartCommand()
        {
            // drop work of all cards in the current folder and folders under
            FlashCardRevisionService.ResetFlashCardQuizCompletely(_folderItem.HomeItemId);
            // navigate back to quiz start
            AnalyticService.TrackQuizLaunch(false, Score.FolderQuizScore);
            var nav = new NavigationParameters { { StayInQuizPage, true } };
            return NavigationService.GoBackAsync(nav);
        }

        /// <summary>
        /// Returns to the quiz page with StayInQuizPage, without the reset that OnRestartCommand
        /// requests.
        /// </summary>
        private Task OnImproveScoreCommand()
        {
            // navigate back to quiz start
            AnalyticService.TrackQuizLaunch(true, Score.FolderQuizScore);
            var nav = new NavigationParameters { { StayInQuizPage, true } };
          
            return NavigationService.GoBackAsync(nav);
        }
    }
}
