using System.Threading.Tasks;
using Prism.Navigation;
using Meldaza.Resx;
using oauth_shared.Services.OpenAPI.v1;
using oauth_shared.Services.OpenAPI.v2;

namespace Meldaza.ViewModels
{
    // The steps of the sign-up, activation and recovery pages that their other parts call.

    public partial class ActivationCodeViewModel
    {
        /// <summary>
        /// Checks the code for the page's workflow: an activated account signs in and goes to the
        /// main page; a recovery (or change of password) goes on to the new password; an
        /// account deletion deletes the account and shows it done; a backup address is activated
        /// and the page goes back. A wrong code is told and cleared.
        /// </summary>
        private async Task OnActivateAccountCommand()
        {
            if (!AllSet)
            {
                return;
            }

            switch (WorkflowType)
            {
                case WorkflowType.Recovery:
                case WorkflowType.ChangePassword:
                    var recovery = await ExecuteBlocking(() => AuthService.ActivatePasswordRecoveryAsync(Email, Code));
                    if (recovery.Result?.PasswordRecoverStatus != PasswordRecoverStatusType.Activated)
                    {
                        await ProcessIncorrectCode();
                        return;
                    }
                    await NavigationService.NavigateAsync(nameof(NewPasswordViewModel), new NavigationParameters
                    {
                        { NewPasswordViewModel.EmailParameter, Email }
                    });
                    return;
                case WorkflowType.DeleteAccount:
                    var deletion = await ExecuteBlocking(() => AuthService.ActivateDeleteRecoveryAsync(Email, Code));
                    if (deletion.Result?.DeleteRecoverStatus != DeleteRecoverStatusType.Activated)
                    {
                        await ProcessIncorrectCode();
                        return;
                    }
                    await ExecuteBlocking(() => AuthService.DeleteAccountAsync(Email));
                    AnalyticService.TrackDeleteAccount(Email);
                    IsCompleteState = true;
                    return;
                case WorkflowType.BackupEmail:
                    var backup = await ExecuteBlocking(() => BackUpEmailService.ActivateBackUpEmail(Code));
                    if (backup.Result != ActivationBackUpStatusType.ACTIVATION_SUCCESS)
                    {
                        await ProcessIncorrectCode();
                        return;
                    }
                    // The backup e-mail page below closes too when told so
                    await NavigationService.GoBackAsync(new NavigationParameters { { CreateBackupEmailViewModel.GoBackParam, true } });
                    return;
                default:
                    var activation = await ExecuteBlocking(() => AuthService.ActivateAccountAsync(Email, Code));
                    if (activation.Result?.ActivationStatus != ActivationAccountStatusType.Activated)
                    {
                        await ProcessIncorrectCode();
                        return;
                    }
                    var connected = await ExecuteBlocking(() => AuthService.ConnectAndGetTokenAsync(Email, Password));
                    // Signing in registers the user's services, database included.
                    var registered = connected.Result && DryIoc.Registrator.IsRegistered<sync_shared.Persistences.AppDbStore>(IOCContainerService.PlatformContainer);
                    if (!registered)
                    {
                        // Activated but not signed in: the login page takes it from there.
                        await OnAcceptCommand();
                        return;
                    }
                    AnalyticService.TrackSignUpComplete("meldaza");
                    await NavigationService.NavigateAsync("/NavigationPage/" + nameof(MainViewModel), new NavigationParameters
                    {
                        { MainViewModel.WelcomeParameter, true }
                    });
                    return;
            }
        }

        /// <summary>
        /// Sends the code of the page's workflow again and tells it was sent.
        /// </summary>
        private async Task OnResendActivationCodeCommand()
        {
            switch (WorkflowType)
            {
                case WorkflowType.Recovery:
                case WorkflowType.ChangePassword:
                    await ExecuteBlocking(() => AuthService.SendPasswordRecoveryCodeAsync(Email));
                    break;
                case WorkflowType.DeleteAccount:
                    await ExecuteBlocking(() => AuthService.SendAccountDeletionCodeAsync(Email));
                    break;
                case WorkflowType.BackupEmail:
                    await ExecuteBlocking(() => BackUpEmailService.SendActivationCodeAsync(Email));
                    break;
                default:
                    await ExecuteBlocking(() => AuthService.SendActivationCodeAsync(Email));
                    break;
            }

            await OpenCodeSentPopup();
        }
    }

    public partial class TermsAndConditionsViewModel
    {
        /// <summary>
        /// A new account: it is created with the consents given, and its activation code is asked
        /// for.
        /// </summary>
        private async Task ActivateAccount()
        {
            var created = await ExecuteBlocking(() => AuthService.CreateAccountAsync(Email, Password, TermsAndConditionsAccepted, CompatibleProductsAccepted, RecievingInformationAccepted));
            if (!created.Succeeded || created.Result == null || created.Result.AccountStatus == AccountStatusType.None)
            {
                await DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.StringErrorMessage, AppResources.StringOK);
                return;
            }

            await NavigationService.NavigateAsync(nameof(ActivationCodeViewModel), new NavigationParameters
            {
                { ActivationCodeViewModel.WorkflowParameter, WorkflowType.Activation },
                { ActivationCodeViewModel.EmailParameter, Email },
                { ActivationCodeViewModel.PasswordParameter, Password }
            });
        }

        /// <summary>
        /// An account signed in through a provider gives its consent, then goes to the main page.
        /// </summary>
        private async Task ValidateRGDP()
        {
            // No e-mail on this path: the account signed in through the provider gives its own.
            var validated = await ExecuteBlocking(() => AuthService.ValidateRGDPAsync(Email, Provider, TermsAndConditionsAccepted, RecievingInformationAccepted, CompatibleProductsAccepted));
            // The consent given registers the user's services (database included).
            if (validated.Result?.RgdpAt == null || !DryIoc.Registrator.IsRegistered<sync_shared.Persistences.AppDbStore>(IOCContainerService.PlatformContainer))
            {
                await DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.StringErrorMessage, AppResources.StringOK);
                return;
            }

            AnalyticService.TrackSignUpComplete(Provider);
            await NavigationService.NavigateAsync("/NavigationPage/" + nameof(MainViewModel), new NavigationParameters
            {
                { MainViewModel.WelcomeParameter, true }
            });
        }
    }

    public partial class EmailValidationViewModel
    {
        /// <summary>
        /// A valid address that no account has goes on to the password; one already taken, or
        /// refused by the server, is told.
        /// </summary>
        private async Task OnContinueCommand()
        {
            if (!AreCredentialsValid)
            {
                return;
            }

            var email = Email.Value;
            var validation = await ExecuteBlocking(() => AuthService.ValidateEmailAddressAsync(email));
            if (validation.Result?.EmailAddressStatus != oauth_shared.Services.OpenAPI.v1.EmailAddressStatusType.VALID)
            {
                await DialogServices.DisplayAlertAsync(AppResources.EmailValidationPageInvalidEmailTitle, AppResources.EmailValidationPageInvalidEmail, AppResources.StringOK);
                return;
            }

            var status = await ExecuteBlocking(() => AuthService.GetAccountStatus(email));
            if (status.Result != null && status.Result.AccountStatus != AccountStatusType.None)
            {
                await DialogServices.DisplayAlertAsync(AppResources.EmailValidationPageEmailExistsTitle, AppResources.EmailValidationPageEmailExistsMessage, AppResources.StringOK);
                return;
            }

            await NavigationService.NavigateAsync(nameof(PasswordValidationViewModel), new NavigationParameters
            {
                { PasswordValidationViewModel.EmailParameter, email }
            });
        }
    }
}
