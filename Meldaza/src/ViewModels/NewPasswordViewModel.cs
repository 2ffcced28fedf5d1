using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Resx;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// The new password, once the recovery code is confirmed (forgotten password or a change from
    /// the account options): typed twice, on the sign-up's rules. Done, the code page below is told
    /// to close too.
    /// </summary>
    public class NewPasswordViewModel : ViewModelBase
    {
        /// <summary>
        /// Key of the navigation parameter that carries the account's e-mail; read in OnInitialize
        /// and sent with the new password.
        /// </summary>
        public const string EmailParameter = "Email";

        public NewPasswordViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            ChangePasswordCommand = new XCommand(OnChangePasswordCommand);
            Rules = PasswordRule.CreateDefaultRules();
            // The validator only reads each rule's IsValid, so the field is valid exactly when
            // AllSet is true.
            Password = new FormField<string>(_ => OnPasswordChanged(), new Validator<string>(_ => Rules.All(r => r.IsValid)));
            // The confirmation has no validator; it is compared with the password only when the
            // command runs.
            ConfirmPassword = new FormField<string>(_ => { });
        }

        protected override bool SynchronizationRequired => false;

        public string Email { get; private set; }

        public FormField<string> Password { get; }

        public FormField<string> ConfirmPassword { get; }

        public IEnumerable<PasswordRule> Rules { get; }

        public bool AllSet => Rules.All(r => r.IsValid);

        public ICommand ChangePasswordCommand { get; }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            Email = parameters.GetValue<string>(EmailParameter);
        }

        private void OnPasswordChanged()
        {
            foreach (var rule in Rules)
                rule.Evaluate(Password.Value);

            RaisePropertyChanged(nameof(AllSet));
        }

        private async Task OnChangePasswordCommand()
        {
            // Nothing happens while a rule fails; the rule list already shows which one.
            if (!AllSet)
                return;

            if (Password.Value != ConfirmPassword.Value)
            {
                await DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.NewPasswordPagePasswordDoNotMatch, AppResources.StringOK);
                return;
            }

            var changed = await ExecuteBlocking(() => AuthService.ChangePasswordAsync(Email, Password.Value));
            // Anything but true counts as a failure, and the page stays open for another try.
            if (changed.Result != true)
            {
                await DialogServices.DisplayAlertAsync(AppResources.NewPasswordPageFailedToChangePasswordTitle, AppResources.NewPasswordPageFailedToChangePasswordMessage, AppResources.StringOK);
                return;
            }

            await DialogServices.DisplayAlertAsync(AppResources.StringConfirmation, AppResources.NewPasswordPagePasswordChangedSuccess, AppResources.StringOK);
            // The true flag tells the code page underneath to close as well.
            await NavigationService.GoBackAsync(new NavigationParameters { { ActivationCodeViewModel.GoBackParameter, true } });
        }
    }
}
