/*
 * Runs the sign-in page. Email and Password are form fields grouped in _form, and each change
 * re-raises AreCredentialsValid. E-mail sign-in first reads the account status, then sends the
 * user to the activation code page, shows an alert, or fetches tokens. Both e-mail and Google
 * sign-in finish in GoToMainPage, which makes sure the user's services are registered before
 * tracking the sign-in and opening the main page. The flag read in OnInitialize is only passed on
 * to the main page. When a service call run through ExecuteBlocking does not succeed, the command
 * ends without showing anything of its own.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using IdentityModel.OidcClient.Browser;
using Meldaza.Helpers;
using Meldaza.Resx;
using oauth_shared.Services.OpenAPI.v1;
using Prism.Navigation;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// The sign-in page: e-mail and password, or a Google account through the browser; from here
    /// the sign-up and password recovery flows start.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Navigation key read in OnInitialize; its value is passed on to the main page as
        /// MainViewModel.IsMigration.
        /// </summary>
        public const string MigrationOldPopUpParameter = "MigartionOldPopUp";
        /// <summary>
        /// Provider names passed to analytics in GoToMainPage; GoogleProvider also tells the terms
        /// page which provider's consent it records.
        /// </summary>
        private const string EmailProvider = "MELDAZA";
        private const string GoogleProvider = "GOOGLE";

        /// <summary>
        /// Holds both fields so that one call can check the e-mail and the password together.
        /// </summary>
        private readonly Helpers.FormGroup _form;
        private bool _migrationOldPopUp;

        public LoginViewModel(INavigationService navigationService) : base(navigationService)
        {
            Email = new FormField<string>(OnEmailChanged,
                new Validator<string>(EmailHelper.IsValid, AppResources.LoginPageInvalidEmail));
            // The change handler only re-raises AreCredentialsValid; unlike the e-mail, the
            // password is kept exactly as typed.
            Password = new FormField<string>(_ => RaisePropertyChanged(nameof(AreCredentialsValid)),
                new Validator<string>(Validators.StringLengthGraterOrEqual(8), AppResources.LoginPagePasswordTooShort));
            _form = new Helpers.FormGroup(Email, Password);

            LoginCommand = new XCommand(OnLoginCommand);
            LoginGoogleCommand = new XCommand(OnLoginGoogleCommand);
            ForgotPasswordCommand = new XCommand(OnForgotPasswordCommand);
            GoToRegisterCommand = new XCommand(OnGoToRegisterCommand);
        }

        public FormField<string> Email { get; }

        public FormField<string> Password { get; }

        /// <summary>
        /// Computed again on every read, so it always matches the current values of both fields.
        /// </summary>
        public bool AreCredentialsValid => _form.CheckIsValid(true);

        public ICommand LoginCommand { get; }

        public ICommand LoginGoogleCommand { get; }

        public ICommand ForgotPasswordCommand { get; }

        public ICommand GoToRegisterCommand { get; }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // Prism's GetValue gives false when the key is absent, so a plain sign-in carries
            // false to the main page.
            _migrationOldPopUp = parameters.GetValue<bool>(MigrationOldPopUpParameter);
        }

        private void OnEmailChanged(FormField<string> field)
        {
            // Addresses are compared without case or surrounding spaces.
            field.Value = field.Value?.Trim().ToLowerInvariant();
            RaisePropertyChanged(nameof(AreCredentialsValid));
        }

        /// <summary>
        /// Known and activated accounts sign in; an account created but not activated goes to
        /// its activation code; an unknown account or a wrong password is told.
        /// </summary>
        private async Task OnLoginCommand()
        {
            // The command can run while the fields are invalid, so the check is repeated here
            // before any call goes to the server.
            if (!AreCredentialsValid)
            {
                return;
            }

            // The values are copied before the first await, so typing during the calls cannot
            // change what is sent or passed on.
            var email = Email.Value;
            var password = Password.Value;
            var status = await ExecuteBlocking(() => AuthService.GetAccountStatus(email));
            if (!status.Succeeded)
            {
                return;
            }

            // A null Result reaches the default branch and gets the same failure alert as an
            // unknown account.
            switch (status.Result?.AccountStatus)
            {
                case AccountStatusType.Created:
                    // The password is passed along so the activation page can sign in as soon as
                    // the code is accepted.
                    await NavigationService.NavigateAsync(nameof(ActivationCodeViewModel), new NavigationParameters
                    {
                        { ActivationCodeViewModel.WorkflowParameter, WorkflowType.Activation },
                        { ActivationCodeViewModel.EmailParameter, email },
                        { ActivationCodeViewModel.PasswordParameter, password }
                    });
                    return;
                case AccountStatusType.Activated:
                // An account in password recovery still signs in with the password it has.
                case AccountStatusType.PasswordRecoverActivated:
                    break;
                default:
                    await DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.LoginPageLoginFailedMessage, AppResources.StringOK);
                    return;
            }

            var connected = await ExecuteBlocking(() => AuthService.ConnectAndGetTokenAsync(email, password));
            if (!connected.Succeeded)
            {
                return;
            }
            // The call succeeded but the server refused the credentials.
            if (!connected.Result)
            {
                await DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.LoginPageLoginFailedMessage, AppResources.StringOK);
                return;
            }

            await GoToMainPage(email, EmailProvider);
        }

        /// <summary>
        /// The Google account is chosen in the browser; an account that never gave its consent
        /// goes to the terms first.
        /// </summary>
        private async Task OnLoginGoogleCommand()
        {
            var browser = DependencyService.Get<IBrowser>();
            // DependencyService supplies the platform's browser in which the Google account is
            // chosen.
            var rgdp = await ExecuteBlocking(() => AuthService.ConnectAndGetGoogleTokenAsync(browser));
            if (!rgdp.Succeeded || rgdp.Result == null)
            {
                return;
            }

            // Without the consent of this version the sign-in keeps no tokens and tells so by
            // an empty CguVersion.
            if (rgdp.Result.CguVersion == null)
            {
                // Only the provider is passed; the terms page gets the account from the provider
                // sign-in.
                await NavigationService.NavigateAsync(nameof(TermsAndConditionsViewModel), new NavigationParameters
                {
                    { TermsAndConditionsViewModel.ProviderParameter, GoogleProvider }
                });
                return;
            }

            // The Google path has no typed address, so the address comes from AuthService.
            await GoToMainPage(AuthService.UserEmailAddress, GoogleProvider);
        }

        /// <summary>
        /// The recovery code goes to the address typed; the new password is asked once it is checked.
        /// </summary>
        private async Task OnForgotPasswordCommand()
        {
            // Only the e-mail is checked here, because recovery does not need the password.
            if (!Email.CheckIsValid(false))
            {
                await DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.LoginPageInvalidEmail, AppResources.StringOK);
                return;
            }

            // No password is passed, unlike the activation path, because a new one is set after
            // the code.
            await NavigationService.NavigateAsync(nameof(ActivationCodeViewModel), new NavigationParameters
            {
                { ActivationCodeViewModel.WorkflowParameter, WorkflowType.Recovery },
                { ActivationCodeViewModel.EmailParameter, Email.Value }
            });
        }

        private Task OnGoToRegisterCommand()
        {
            return NavigationService.NavigateAsync(nameof(EmailValidationViewModel));
        }

        private async Task GoToMainPage(string email, string provider)
        {
            // Signing in registers the user's services (database included); a start with the
            // tokens already stored registers them here.
            var registered = DryIoc.Registrator.IsRegistered<sync_shared.Persistences.AppDbStore>(IOCContainerService.PlatformContainer)
                || (await ExecuteBlocking(() => IOCContainerService.RegisterServicesIfAuthentificated())).Result;
            // The || stops at the first true part, so services that are already registered are not
            // registered a second time.
            if (!registered)
            {
                await DialogServices.DisplayAlertAsync(AppResources.LoginPageUnknownAccountStatusTitle, AppResources.LoginPageUnknownAccountStatusMessage, AppResources.StringOK);
                return;
            }

            AnalyticService.TrackConnectAccount(AuthService.UserID, email, provider);
            // The absolute path makes the main page the new root, so going back cannot return to
            // the sign-in page.
            await NavigationService.NavigateAsync("/NavigationPage/" + nameof(MainViewModel), new NavigationParameters
            {
                { MainViewModel.WelcomeParameter, true },
                { MainViewModel.IsMigration, _migrationOldPopUp }
            });
        }
    }
}
