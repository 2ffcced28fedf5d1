/*
 * Backs a chart page with three tabs of revision scores for one flashcard deck: this week, last
 * week and last month. The constructor builds the three series with the first one selected, which
 * matches the default tab index 0. Initialization reads the quiz flag and the deck id, then loads
 * only the first series. Each other series is loaded the first time its tab is selected. The
 * close, new-session and take-the-quiz commands all navigate back, and the last two add a return
 * flag that FlashcardFolderDetailViewModel checks when it is navigated back to.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.Domain.Services;
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Popups;
using Meldaza.Helpers;


namespace Meldaza.ViewModels
{
    public class FlashCardProgressChartViewModel : ViewModelBase
    {
        public ICommand TabSelectedCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand NewSessionCommand { get; }
        public ICommand TakeTheQuizCommand { get; }

        /// <summary>
        /// The first two keys are read during initialization, and the last two are sent back with
        /// GoBackAsync.
        /// </summary>
        public const string AllowQuizParameter = "Quiz";
        public const string DeckIdParameter = "DeckId";
        public const string StartQuizReturnParameter = "StartQuiz";
        public const string StartStudySessionReturnParameter = "StartStudySession";

        public FlashCardProgressChartViewModel(INavigationService navigationService) : base(navigationService)
        {
            TabSelectedCommand = new XCommand(OnTabSelectedChanged);
            CloseCommand = new XCommand(OnCloseCommand);
            NewSessionCommand = new XCommand(OnNewSessionCommand);
            TakeTheQuizCommand = new XCommand(OnTakeTheQuizCommand);
         
            // SelectedTabIndex indexes this array, so tab 0 is this week, 1 is last week and 2 is
            // last month.
            Progressions = new ProgressionSerie[]
            {
                new ProgressionSerie(DataSet.ThisWeek, true),
                new ProgressionSerie(DataSet.LastWeek),
                new ProgressionSerie(DataSet.LastMonth),
            };
        }

        

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            AllowQuiz = parameters.GetValue<bool>(AllowQuizParameter);
            _currentDeckId = parameters.GetValue<string>(DeckIdParameter);
            // The other series wait for OnTabSelectedChanged, and _currentDeckId must be stored
            // before this call because it is passed to the service.
            await Progressions[0].Load(FlashCardRevisionService, _currentDeckId);
        }

        public enum DataSet
        {
            ThisWeek,
            LastWeek,
            LastMonth
        }

        /// <summary>
        /// Holds one chart tab. Title and legend are chosen from resources by DataSet, and Data
        /// stays null until Load fills it, which OnTabSelectedChanged treats as not loaded yet.
        /// </summary>
        public class ProgressionSerie : BindableBase
        {
            public ProgressionSerie(DataSet dataSet, bool selected = false)
            {
                DataSet = dataSet;

                switch (dataSet)
                {
                    case DataSet.ThisWeek: 
                        Title = Resx.AppResources.FlashCardProgressChartPageThisWeekTab;
                        ChartLegend = Resx.AppResources.FlashCardProgressChartPageDailyScore;
                        break;
                    case DataSet.LastWeek: 
                        Title = Resx.AppResources.FlashCardProgressChartPageLastWeekTab;
                        ChartLegend = Resx.AppResources.FlashCardProgressChartPageDailyScore;
                        break;
                    case DataSet.LastMonth:
                        Title = Resx.AppResources.FlashCardProgressChartPageLastMonthTab;
                        ChartLegend = Resx.AppResources.FlashCardProgressChartPageWeeklyScore;
                        break;
                }
                IsSelected = selected;
            }

            public DataSet DataSet { get; }
            public string Title { get; }

            private bool _isSelected;

            public string ChartLegend { get; }
            public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

            private ResultChartItem[] _data;

            public ResultChartItem[] Data { get => _data; set => SetProperty(ref _data, value); }

            /// <summary>
            /// Fetches the integers for this DataSet and turns them into labelled chart items,
            /// assigning Data once at the end.
            /// </summary>
            public async Task Load(ISharedFlashCardRevisionService revisionService,string currentDeckId)
            {
                List<int> datas;
                switch (DataSet)
                {
                    case DataSet.ThisWeek:
                        {
                            datas = new List<int>(await revisionService.GetWeekProgressionOfAFlashCardFolderForRevision(currentDeckId));
                            break;
                        }
                    case DataSet.LastWeek:
                        {
                            datas = new List<int>(await revisionService.GetLastWeekProgressionOfAFlashCardFolderForRevision(currentDeckId));
                            break;
                        }
                    case DataSet.LastMonth:
                        {
                            datas = new List<int>(await revisionService.GetLast5WeekProgressionOfAFlashCardFolderForRevision(currentDeckId));
                            break;
                        }
                    default: return;
                }
                if (datas != null)
                {
                    // Week series always get seven bars, while the month series gets one bar per
                    // returned value. For example, 4 values for this week leave bars 4 to 6 at 0,
                    // and 9 values would drop the last two.
                    var res = new ResultChartItem[DataSet == DataSet.LastMonth ? datas.Count : 7];
                    for (int i = 0; i < res.Length; i++)
                    {
                        // Day labels treat i as a DayOfWeek in the current app culture, so bar 0
                        // is Sunday and bar 6 is Saturday.
                        string txt = DataSet == DataSet.LastMonth ? string.Format(Resx.AppResources.FlashCardProgressChartPageWeek, i + 1) :
                            LanguageHelper.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName((DayOfWeek)i);
                        if (txt.Length > 3 && DataSet != DataSet.LastMonth)
                        {
                            txt = txt.Substring(0, 3);
                        }

                        // Month labels keep at most the first four characters of the formatted
                        // week text and then append that text's last two characters.
                        if (DataSet == DataSet.LastMonth)
                        {
                            // only one line
                            if (txt.Length > 4)
                            {
                                txt = txt.Substring(0, 4);
                            }
                            var preget = string.Format(Resx.AppResources.FlashCardProgressChartPageWeek, i + 1);
                            txt+= preget.Substring(preget.Length -2);
                        }
                        // Any bar index past the returned values scores 0.
                        res[i] = new ResultChartItem() { Porcentage = i < datas.Count ? datas[i] : 0, Lagend = txt };

                    }
                    Data = res;
                }
            }
        }

        public ProgressionSerie[] Progressions { get => _progressions; set => SetProperty(ref _progressions , value); }
        /// <summary>
        /// Valid values are 0 to 2. The old index is captured before SetProperty overwrites the
        /// field, and the flags move from the old series to the new one only when the value
        /// actually changes.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                var previousIndex = _selectedTabIndex;
                if (SetProperty(ref _selectedTabIndex, value))
                {
                    Progressions[previousIndex].IsSelected = false;
                    Progressions[value].IsSelected = true;
                }
            }
        }



        /// <summary>
        /// Fetches a series only while its Data is null, and only after initialization has stored a
        /// deck id. Load receives the service and the deck id as its two arguments.
        /// </summary>
        private async Task OnTabSelectedChanged()
        {
            var req = Progressions[SelectedTabIndex];
            if (req.Data == null && _currentDeckId!=null)
            {


                await ExecuteBlocking<ISharedFlashCardRevisionService, string>(req.Load, FlashCardRevisionService,
                    _currentDeckId);
            }
        }

        /// <summary>
        /// Goes back with no return flag, so the folder detail page, if it is the one returned to,
        /// starts neither a quiz nor a session.
        /// </summary>
        private Task OnCloseCommand()
        {
            return NavigationService.GoBackAsync();
        }

        /// <summary>
        /// FlashcardFolderDetailViewModel answers StartQuiz by opening its first deck with
        /// StartQuizNow.
        /// </summary>
        private async Task OnTakeTheQuizCommand()
        {
            var param = new NavigationParameters
            {
                { StartQuizReturnParameter, true }
            };

            await NavigationService.GoBackAsync(param);
        }

        /// <summary>
        /// FlashcardFolderDetailViewModel answers StartStudySession through
        /// StartStudySessionProgressView.
        /// </summary>
        private async Task OnNewSessionCommand()
        {
            var param = new NavigationParameters
            {
                { StartStudySessionReturnParameter, true }
            };

            await NavigationService.GoBackAsync(param);
        }


        private ProgressionSerie[] _progressions;
        private int _selectedTabIndex;
        private bool _allowQuiz;
        private string _currentDeckId;

        public bool AllowQuiz { get => _allowQuiz; set => SetProperty(ref _allowQuiz , value); }
    }
}
