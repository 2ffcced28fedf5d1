using System.Threading.Tasks;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Revision;
using Prism.Navigation;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// A notes or cards folder's progress report, opened from the folder page with IsNoteWorkflow
    /// and the folder: the folder's title and its scores (finished, in progress, pending, no
    /// status, global).
    /// </summary>
    public class CardOrNoteProgressRevisionViewModel : CardOrNoteViewModelBase
    {
        private FolderScoreDTO _score;

        public CardOrNoteProgressRevisionViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public FolderScoreDTO Score
        {
            get => _score;
            private set => SetProperty(ref _score, value);
        }

        protected override async Task OnInitializeCardOrNoteAsync(INavigationParameters parameters)
        {
            var folder = parameters.GetValue<HomeItemDTO>(CardOrNoteFolderDetailViewModel.ItemParameter);
            Title = folder.Title;
            Score = await CardOrNoteService.GetFolderScore(folder);
        }
    }
}
