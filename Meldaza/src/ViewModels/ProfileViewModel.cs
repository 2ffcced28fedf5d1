using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Meldaza.Helpers;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// The profile hub, opened modally from the main page: the user's picture and name, the way to
    /// the account options, the preferences and the terms. Closing it asks the main page to
    /// reload the user (its picture may have changed).
    /// </summary>
    public class ProfileViewModel : ViewModelBase
    {
        private UserProfileViewModel _user;
        private bool _hasImageChanged;

        public ProfileViewModel(INavigationService navigationService) : base(navigationService, null)
        {
            AccountOptionsCommand = new XCommand(OnAccountOptionsCommand);
            PreferencesCommand = new XCommand(OnPreferencesCommand);
            TermsCommand = new XCommand(OnTermsCommand);
            CloseCommand = new XCommand(OnCloseCommand);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            User = await UserProfileViewModel.Create(ProfileService, AuthService, BackUpEmailService, ImageService, true);
        }

        /// <summary>
        /// Back from the account options the user is read again: picture, e-mail or backup e-mail
        /// may have changed there.
        /// </summary>
        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                _hasImageChanged |= await GlobalNavigationParameter.CheckAndUpdateProfileImage(parameters, User?.Image);
                User = await UserProfileViewModel.Create(ProfileService, AuthService, BackUpEmailService, ImageService, true);
            }
            await base.OnNavigatedToAsync(parameters);
        }

        public ICommand AccountOptionsCommand { get; }
        public ICommand PreferencesCommand { get; }
        public ICommand TermsCommand { get; }
        public ICommand CloseCommand { get; }

        public UserProfileViewModel User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        private Task OnAccountOptionsCommand()
        {
            return NavigationService.NavigateAsync(nameof(AccountOptionsViewModel));
        }

        private Task OnPreferencesCommand()
        {
            return NavigationService.NavigateAsync(nameof(AccountPreferencesViewModel));
        }

        private Task OnTermsCommand()
        {
            var parameters = new NavigationParameters
            {
                { TermsAndConditionsViewModel.ReadOnlyParameter, true }
            };
            return NavigationService.NavigateAsync(nameof(TermsAndConditionsViewModel), parameters);
        }

        private Task OnCloseCommand()
        {
            var parameters = new NavigationParameters
            {
                { MainViewModel.RefreshUserReturnParameter, true },
                { GlobalNavigationParameter.UpdateUserImage, _hasImageChanged }
            };
            return NavigationService.GoBackAsync(parameters, true, true);
        }
    }
}
