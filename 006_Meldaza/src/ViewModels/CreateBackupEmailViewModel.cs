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
    /// <summary>
    /// Adds a backup email: checks that the address is free, sends a code using the password, then
    /// opens the confirmation page.
    /// </summary>
    public class CreateBackupEmailViewModel : ViewModelBase
    {
        /// <summary>
        /// Same key string as nameof(User), which the calling pages use.
        /// </summary>
        public const string UserParam = "User";
        public const string GoBackParam = "GoBack";
        private readonly FormGroup _form;
        private UserProfileViewModel _user;

        public CreateBackupEmailViewModel(INavigationService navigationService) : base(navigationService, null)
        {
            SendCodeCommand = new XCommand(OnSendCodeCommand);

            Email = new FormField<string>(OnFormFieldChanged,
                               new Validator<string>(EmailHelper.IsValid, AppResources.EmailValidationPageInvalidEmail));

            // The password must be at least 8 characters long.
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
            // Present when the confirmation flow returns here. The entered address is stored on
            // the user before this page closes.
            if (parameters.ContainsKey(GoBackParam))
            {
                _user.BackupEmail = Email.Value;
                await NavigationService.GoBackAsync();
            }
        }

        public ICommand SendCodeCommand { get; }

        public FormField<string> Email { get; }
        public FormField<string> Password { get; }

        /// <summary>
        /// Recomputed on every read. Both field callbacks raise it, so anything bound to it follows
        /// the input.
        /// </summary>
        public bool AreCredentialsValid
        {
            get
            {
                return _form.CheckIsValid(true, CheckType.Both);
            }
        }

        private async Task OnSendCodeCommand()
        {
            // A taken address stops here with an error. Otherwise the returned Code is passed to
            // the send call below.
            var emailResult = await RemoteStatusService.RunAsync<IBackUpServiceOpenAPIV1, EmailAddressStatusDTO>(
                (auth) => auth.CheckBackupAddress(Email.Value));

            if (emailResult.HasResult(RemoteResult.EmailAddress_Taken))
            {
                await this.DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.EmailSettingsPageErrorSaveEmail, AppResources.Ok);
                return;
            }

            var backupResult = await RemoteStatusService.RunAsync<IBackUpServiceOpenAPIV2, CreationBackUpStatusType>((backup) => backup.SendBackUpEmail(Email.Value, Password.Value, _user.Email, emailResult.Response.Code));
            if (backupResult.HasResult(RemoteResult.Backup_Create_Success))
            {
                // Navigation to the confirmation page happens only if the success dialog invokes
                // this action.
                IDialogServices.SendEmailAction sendEmail = () =>
                 {
                     var parameters = new NavigationParameters
                     {
                         { UserParam, _user },
                         { ConfirmEmailViewModel.FlowParam, ConfirmEmailFlowType.Backup },
                         { ConfirmEmailViewModel.EmailParam, Email.Value },
                         { ConfirmEmailViewModel.PrimaryEmailParam,  _user.Email }
                     };

                     return NavigationService.NavigateAsync(nameof(ConfirmEmailViewModel), parameters);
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
            field.Value = RemoveEmailSpacesToLowerChar(field.Value);
            RaisePropertyChanged(nameof(AreCredentialsValid));
        }

        private string RemoveEmailSpacesToLowerChar(string Email)
        {
            return Email.ToLowerInvariant().TrimStart().TrimEnd();
        }
    }
}
