/*
 * Lets a user add a backup e-mail address. The address and the account password are validated as
 * they are typed. The address is then checked with the backup e-mail service and the backup is
 * created, and a success dialog leads to the activation code page where the e-mailed code is
 * entered. When this page is shown again with the GoBack parameter, the typed address is written
 * to the profile received at initialization and the page closes itself, so that profile must
 * arrive under UserParam first.
 */
using main_shared.Exceptions;
using oauth_shared.Services.OpenAPI.v1;
using oauth_shared.Services.OpenAPI.v2;
using EmailAddressStatusDTO = oauth_shared.Services.OpenAPI.v1.EmailAddressStatusDTO;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Helpers.Services;
using Meldaza.Resx;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Meldaza.ViewModels
{
    public class CreateBackupEmailViewModel : ViewModelBase
    {
        public const string UserParam = "User";
        public const string GoBackParam = "GoBack";
        /// <summary>
        /// Groups both fields so that AreCredentialsValid judges them together.
        /// </summary>
        private readonly FormGroup _form;
        private UserProfileViewModel _user;

        public CreateBackupEmailViewModel(INavigationService navigationService) : base(navigationService, null)
        {
            SendCodeCommand = new XCommand(OnSendCodeCommand);

            // E-mail input is normalized on every change (see OnFormFieldChanged) before validity
            // is raised again.
            Email = new FormField<string>(OnFormFieldChanged,
                               new Validator<string>(EmailHelper.IsValid, AppResources.EmailValidationPageInvalidEmail));

            // The password rule is built with a length of 8 and reports the login page's too-short
            // message.
            Password = new FormField<string>(OnPasswordFieldChanged,
                                              new Validator<string>(Validators.StringLengthGraterOrEqual(8), AppResources.LoginPagePasswordTooShort));

            _form = new FormGroup(new IFormElement[]
            {
                Email,
                Password
            });
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            _user = parameters.GetValue<UserProfileViewModel>(UserParam);
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(GoBackParam))
            {
                // Email.Value still holds the address typed before the code was confirmed, so that
                // address becomes BackupEmail on the profile.
                _user.BackupEmail = Email.Value;
                await NavigationService.GoBackAsync();
            }
        }

        public ICommand SendCodeCommand { get; }

        public FormField<string> Email { get; }
        public FormField<string> Password { get; }

        public bool AreCredentialsValid
        {
            get
            {
                return _form.CheckIsValid(true, CheckType.Both);
            }
        }

        private async Task OnSendCodeCommand()
        {
            // An address refused (taken, or not an address) stops here with an error.
            var emailResult = await ExecuteBlocking(() => BackUpEmailService.ValidateBackEmailAddressAsync(Email.Value));
            // A null Result also fails this test, so an empty reply is shown with the same save
            // error as a refused address.
            if (emailResult.Result?.EmailAddressStatus != oauth_shared.Services.OpenAPI.v1.EmailAddressStatusType.VALID)
            {
                await this.DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.EmailSettingsPageErrorSaveEmail, AppResources.Ok);
                return;
            }

            var backupResult = await ExecuteBlocking(() => BackUpEmailService.CreateBackUpEmail(Email.Value, Password.Value));
            // Any status other than CREATION_SUCCESS ends without a message.
            if (backupResult.Result == CreationBackUpStatusType.CREATION_SUCCESS)
            {
                // The code sent to the backup address is entered on the activation code page,
                // once the success dialog invokes this action.
                IDialogServices.SendEmailAction sendEmail = () =>
                 {
                     var parameters = new NavigationParameters
                     {
                         { ActivationCodeViewModel.WorkflowParameter, WorkflowType.BackupEmail },
                         { ActivationCodeViewModel.EmailParameter, Email.Value }
                     };

                     return NavigationService.NavigateAsync(nameof(ActivationCodeViewModel), parameters);
                 };

                await this.DialogServices.DisplaySuccessEmailSentAlertAsync(sendEmail);
            }
        }

        private void OnPasswordFieldChanged(FormField<string> field)
        {
            RaisePropertyChanged(nameof(AreCredentialsValid));
        }

        private void OnFormFieldChanged(FormField<string> field)
        {
            // The field is rewritten with the normalized text before validity is raised again.
            field.Value = RemoveEmailSpacesToLowerChar(field.Value);
            RaisePropertyChanged(nameof(AreCredentialsValid));
        }

        private string RemoveEmailSpacesToLowerChar(string Email)
        {
            return Email.ToLowerInvariant().TrimStart().TrimEnd();
        }
    }
}
