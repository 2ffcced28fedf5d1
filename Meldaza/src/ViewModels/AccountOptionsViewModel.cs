/*
 * Backs the account options page. On first initialization it loads the signed-in user's profile
 * and the saved language. Each command either asks for confirmation in a dialog or checks whether
 * a backup e-mail exists, and then navigates to the page that does the work. Child pages report
 * back through navigation parameters: the profile image is checked on every return, and the user
 * is rebuilt when the e-mail settings page reports an exchange or a deletion. The image-change
 * flag gathered on return is handed to the next page when this one is left.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Meldaza.Helpers;
using Meldaza.Helpers.Services;
using Meldaza.Models;
using Meldaza.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    public class AccountOptionsViewModel : ViewModelBase
    {
        private UserProfileViewModel _user;
        /// <summary>
        /// Set on each back navigation from the profile image check and forwarded under
        /// "UpdateUserImage" when navigating away; it stays false until the first return sets it.
        /// </summary>
        private bool _hasImageChanged;
        private LanguageHelper.Language _currentLaguage;

        public AccountOptionsViewModel(INavigationService navigationService)
            : base(navigationService, null)
        {
            ChangePasswordCommand = new XCommand(OnChangePasswordCommand);
            ProfilePictureCommand = new XCommand(OnProfilePictureCommand);
            BackupEmailCommand = new XCommand(OnBackupEmailCommand);
            EmailCommand = new XCommand(OnEmailCommand);
            DeleteAccountCommand = new XCommand(OnDeleteAccountCommand);
            LanguageCommand = new XCommand(OnLanguageCommand);
            LogoutCommand = new XCommand(OnLogoutCommand);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {

            // The profile is built from the profile, auth, backup e-mail and image services and
            // assigned through User, so the page's bindings pick it up.
            User = await UserProfileViewModel.Create(ProfileService, AuthService, BackUpEmailService, ImageService, true);

            var languages = LanguageHelper.GetAvailableLanguages();
            var currentLanguage = await TranslationServices.GetLanguageAsync();
            // The saved locale is matched against the available languages. With no match
            // CurrentLaguage stays null, and OnLanguageCommand then treats any picked language as
            // a change.
            CurrentLaguage = languages.FirstOrDefault(lang => lang.Locale == currentLanguage);
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // Only returns from a child page are handled here; on a forward navigation the profile
            // loaded in OnInitializeAsync is kept as it is.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                _hasImageChanged = await GlobalNavigationParameter.CheckAndUpdateProfileImage(parameters, User.Image);
                // Back from the e-mail settings, the e-mails were exchanged or the backup deleted:
                // the user is read again.
                if (parameters.ContainsKey(EmailSettingsViewModel.UserParam) || parameters.ContainsKey("EmailSettingsChanged"))
                {
                    User = await UserProfileViewModel.Create(ProfileService, AuthService, BackUpEmailService, ImageService, true);
                }
                // Raised even when User was not rebuilt, because a child page can change the
                // profile object it was handed, as CreateBackupEmailViewModel does with
                // BackupEmail. Without this the bindings would not show that change.
                RaisePropertyChanged(nameof(User));
            }
            await base.OnNavigatedToAsync(parameters);
        }

        protected override Task OnNavigatedFromAsync(INavigationParameters parameters)
        {
            // The page shown next receives whatever the last return to this page recorded.
            parameters.Add("UpdateUserImage", _hasImageChanged);
            return base.OnNavigatedFromAsync(parameters);
        }

        public ICommand SyncCalendarCommand { get; }
        public ICommand EmailCommand { get; }
        public ICommand BackupEmailCommand { get; }
        public ICommand ChangePasswordCommand { get; }
        public ICommand LanguageCommand { get; }
        public ICommand DeleteAccountCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand ProfilePictureCommand { get; }

        public UserProfileViewModel User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        public LanguageHelper.Language CurrentLaguage
        {
            get => _currentLaguage;
            set => SetProperty(ref _currentLaguage, value);
        }

        private async Task OnChangePasswordCommand()
        {
            // Cancelling the dialog leaves the page unchanged; only a confirmed request starts the
            // change-password workflow.
            if (await DialogServices.DisplayConfirmationAlertAsync(AppResources.AccountOptionsPageChangePass,
                AppResources.AccountOptionsPageChangePassMessage, AppResources.AccountOptionsPageChangePass,
                AppResources.StringCancel, null, true))
            {
                var parameters = new NavigationParameters
                {
                    {"Workflow", WorkflowType.ChangePassword},
                    {"Email", User.Email}
                };
                // Opens the activation code page inside a new navigation page, modally through the
                // third argument of Prism's NavigateAsync. The workflow value tells that page what
                // the code confirms.
                await NavigationService.NavigateAsync($"NavigationPage/{nameof(ActivationCodeViewModel)}", parameters, true);
            }
        }

        private Task OnProfilePictureCommand()
        {
            var parameters = new NavigationParameters
            {
                { nameof(User), User }
            };
            return NavigationService.NavigateAsync(nameof(ProfilePictureViewModel), parameters);
        }

        private async Task OnBackupEmailCommand()
        {
            // Works only while no backup address exists. Once one is set this command does nothing
            // and EmailCommand takes over, so the two commands never both navigate.
            if (!User.HasBackupEmail)
            {
                var parameters = new NavigationParameters
                {
                    { nameof(User), User }
                };
                await NavigationService.NavigateAsync(nameof(CreateBackupEmailViewModel), parameters);
            }
        }

        private async Task OnEmailCommand()
        {
            // The e-mail settings page is opened only once a backup address exists, because its
            // save and delete actions work on User.BackupEmail.
            if (User.HasBackupEmail)
            {
                var parameters = new NavigationParameters
                {
                    { nameof(User), User }
                };

                await NavigationService.NavigateAsync(nameof(EmailSettingsViewModel), parameters);
            }
        }

        private async Task OnDeleteAccountCommand()
        {
            // Deleting the account uses the same activation code flow as the password change, with
            // the DeleteAccount workflow.
            if (await DialogServices.DisplayDeleteConfirmationAlertAsync(AppResources.AccountOptionPageDeleteConfirmation))
            {
                var parameters = new NavigationParameters
                {
                    { "Workflow", WorkflowType.DeleteAccount },
                    { "Email", User.Email }
                };
                await NavigationService.NavigateAsync($"NavigationPage/{nameof(ActivationCodeViewModel)}", parameters, true);
            }
        }

        private async Task OnLanguageCommand()
        {
            var result = await DialogServices.GetLanguage();

            if (result is null)
            {
                return;
            }

            // If the same locale is picked again, nothing is saved and no dialog appears. A
            // different one is stored with LanguageHelper, and the user is told to restart the app
            // to see it.
            if (result.Locale != CurrentLaguage?.Locale)
            {
                LanguageHelper.SaveLanguage(result.Locale);
                await DialogServices.DisplayAlertAsync(AppResources.AccountOptionsPageRestartAppTitle, AppResources.AccountOptionsPageRestartAppMessage, AppResources.Ok);
            }
        }

        private async Task OnLogoutCommand()
        {
            if (await DialogServices.DisplayConfirmationAlertAsync(AppResources.AccountOptionsPageLogoutConfirmationTitle,
                AppResources.AccountOptionsPageLogoutConfirmation, AppResources.StringOK, AppResources.StringCancel, null, false))
            {
                try
                {
                    // Push is disabled and the token cleared before leaving. The leading slash in
                    // the URI makes Prism replace the whole navigation stack, so Back cannot
                    // return to the account pages.
                    OneSignalService.DisablePush();
                    AuthService.LogoutAndCleanToken();
                    await NavigationService.NavigateAsync($"/NavigationPage/{nameof(LoginViewModel)}");
                }
                catch (Exception)
                {
                    // An exception from any of the three steps keeps the user on this page and
                    // shows a generic error.
                    await DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.StringErrorMessage, AppResources.StringOK);
                }
            }
        }
    }
}
