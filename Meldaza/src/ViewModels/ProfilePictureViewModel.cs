using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Resx;
using Xamarin.Essentials;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// The user's picture: the picture tab shows it and edits it through EditPicturePopupPage (a
    /// photo taken or picked becomes the user's picture, kept and uploaded by the profile
    /// service). Going back tells the page below whether the picture changed.
    /// </summary>
    public class ProfilePictureViewModel : ViewModelBase
    {
        public const string UserParam = "User";
        private UserProfileViewModel _user;
        private bool _avatarTabSelected;
        private bool _hasImageChanged;

        public ProfilePictureViewModel(INavigationService navigationService) : base(navigationService, null)
        {
            ChangeTabCommand = new XCommand(() => AvatarTabSelected = !AvatarTabSelected);
            EditPictureCommand = new XCommand(OnEditPictureCommand);
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            User = parameters.GetValue<UserProfileViewModel>(UserParam);
        }

        protected override Task OnNavigatedFromAsync(INavigationParameters parameters)
        {
            parameters.Add(GlobalNavigationParameter.UpdateUserImage, _hasImageChanged);
            return base.OnNavigatedFromAsync(parameters);
        }

        public ICommand ChangeTabCommand { get; }
        public ICommand EditPictureCommand { get; }

        public UserProfileViewModel User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        public bool AvatarTabSelected
        {
            get => _avatarTabSelected;
            set => SetProperty(ref _avatarTabSelected, value);
        }

        /// <summary>
        /// The image chosen is written to the cache folder, then handed to the profile service;
        /// only when it was kept does the shown picture change. The profile service has no
        /// removal of the picture, so the popup offers none.
        /// </summary>
        private async Task OnEditPictureCommand()
        {
            var (imageStream, _) = await EditPicturePopupPage.Show(true, PopupNavigationService);
            if (imageStream is null)
            {
                return;
            }

            var path = Path.Combine(FileSystem.AppDataDirectory, "profile-picture.jpg");
            using (imageStream)
            using (var file = File.Create(path))
            {
                await imageStream.CopyToAsync(file);
            }

            var saved = await ExecuteBlocking(() => ProfileService.SetUserPictureImageAsync(path));
            if (!saved.Succeeded || !saved.Result)
            {
                await DialogServices.ShowErrorToast(AppResources.ProfilePictureErrorSaveImageToast);
                return;
            }

            User.Image = await ImageService.GetUserPictureImagePath();
            _hasImageChanged = true;
        }
    }
}
