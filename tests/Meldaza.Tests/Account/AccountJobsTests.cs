using IdentityModel.OidcClient.Browser;
using Meldaza.Host.Platform;
using Meldaza.Tests.App;
using Meldaza.Tests.Server;
using Meldaza.ViewModels;
using Meldaza.Views.GeneralPopups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Meldaza.Tests.Account
{
    /// <summary>
    /// The account jobs as a user does them from the app's start: the login page's view model and the
    /// sign-up, code, terms and account option pages it leads to, down to the server stand-in
    /// (codes read from its mail log).
    /// </summary>
    [Collection("server")]
    public class AccountJobsTests
    {
        private const string LoginFailed = "Sorry, we couldn't sign you in. Check your email & password and try again.";
        private readonly StandIn _server;

        public AccountJobsTests(StandIn server) => _server = server;

        private static bool AlertShown(string message) =>
            PopupNavigation.Instance.PopupStack.Any(p => p.BindingContext is AlertPopupViewModel a && a.Description == message);

        private static void OpenAccountOptions(SignedInApp app)
        {
            app.Run(app.Vm<MainViewModel>().UserProfileCommand);
            app.Run(app.Vm<ProfileViewModel>().AccountOptionsCommand);
        }

        private static void SignIn(SignedInApp app, string password)
        {
            var login = app.Vm<LoginViewModel>();
            login.Email.Value = app.Email;
            login.Password.Value = password;
            app.Run(login.LoginCommand);
        }

        /// <summary>Types the code on the code page; a wrong one first, which is told and cleared.</summary>
        private void TypeCode(SignedInApp app, string email)
        {
            app.CloseAllPopups();
            var code = app.Vm<ActivationCodeViewModel>();
            code.Code = _server.Code(email) == "000000" ? "111111" : "000000";
            app.Run(code.ActivateAccountCommand);
            Assert.True(AlertShown("Invalid OTP code"));
            app.Answer(true);
            Assert.Equal("", code.Code);
            code.Code = _server.Code(email);
            app.Run(code.ActivateAccountCommand);
        }

        /// <summary>
        /// E-mail, a password breaking a rule (Continue does nothing), a good one, the terms,
        /// the activation code: the main page with the new user's welcome.
        /// </summary>
        [Fact]
        public void A_new_user_signs_up_and_lands_on_the_main_page_welcomed()
        {
            using var app = new SignedInApp(_server, "nina@example.org", signIn: false);
            app.Run(app.Vm<LoginViewModel>().GoToRegisterCommand);
            var email = app.Vm<EmailValidationViewModel>();
            email.Email.Value = " Nina@Example.org";
            app.Run(email.ContinueCommand);

            var password = app.Vm<PasswordValidationViewModel>();
            Assert.Equal(app.Email, password.Email);
            password.Password.Value = "secret12";
            Assert.Equal(new[] { "At least 1 capital letter" }, password.Rules.Where(r => !r.IsValid).Select(r => r.Description));
            app.Run(password.ContinueCommand);
            Assert.Same(password, app.Vm<PasswordValidationViewModel>());
            password.Password.Value = "Secret12";
            app.Run(password.ContinueCommand);

            var terms = app.Vm<TermsAndConditionsViewModel>();
            terms.TermsAndConditionsAccepted = true;
            app.Run(terms.ActivateAccountCommand);
            TypeCode(app, app.Email);

            Assert.IsType<MainViewModel>(app.Current.BindingContext);
            Assert.Contains(PopupNavigation.Instance.PopupStack, p => p is WelcomeNewUserPopupPage);
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// Log out from the account options to the login page; a wrong password is
        /// told, the right one opens the main page.
        /// </summary>
        [Fact]
        public void Log_out_then_sign_in_again_after_a_wrong_password()
        {
            using var app = new SignedInApp(_server, "olga@example.org");
            OpenAccountOptions(app);
            app.Run(app.Vm<AccountOptionsViewModel>().LogoutCommand);
            app.Answer(true);
            Assert.IsType<LoginViewModel>(app.Current.BindingContext);

            SignIn(app, "Wrong1234");
            Assert.True(AlertShown(LoginFailed));
            app.CloseAllPopups();
            SignIn(app, SignedInApp.Password);
            Assert.IsType<MainViewModel>(app.Current.BindingContext);
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// Forgot password on the login page, the code, a new password typed twice (a
        /// mismatch told first); the old password is refused, the new one signs in.
        /// </summary>
        [Fact]
        public void A_forgotten_password_is_changed_with_a_code()
        {
            using var app = new SignedInApp(_server, "pete@example.org");
            OpenAccountOptions(app);
            app.Run(app.Vm<AccountOptionsViewModel>().LogoutCommand);
            app.Answer(true);
            var login = app.Vm<LoginViewModel>();
            login.Email.Value = app.Email;
            app.Run(login.ForgotPasswordCommand);
            TypeCode(app, app.Email);

            var change = app.Vm<NewPasswordViewModel>();
            change.Password.Value = "Better345";
            change.ConfirmPassword.Value = "Better346";
            app.Run(change.ChangePasswordCommand);
            Assert.True(AlertShown("Passwords do not match"));
            app.CloseAllPopups();
            change.ConfirmPassword.Value = "Better345";
            app.Run(change.ChangePasswordCommand);
            app.Answer(true);
            Assert.IsType<LoginViewModel>(app.Current.BindingContext);

            SignIn(app, SignedInApp.Password);
            Assert.True(AlertShown(LoginFailed));
            app.CloseAllPopups();
            SignIn(app, "Better345");
            Assert.IsType<MainViewModel>(app.Current.BindingContext);
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// A Google account new to the server signs in through the browser, gives its
        /// consent on the terms and reaches the main page; signed out, it comes back without them.
        /// </summary>
        [Fact]
        public void Google_sign_in_asks_the_consent_once()
        {
            using var app = new SignedInApp(_server, "gina@gmail.example", signIn: false);
            DependencyService.RegisterSingleton<IBrowser>(new PromptBrowser(_ => Task.FromResult(app.Email)));
            app.Run(app.Vm<LoginViewModel>().LoginGoogleCommand);
            var terms = app.Vm<TermsAndConditionsViewModel>();
            terms.TermsAndConditionsAccepted = true;
            app.Run(terms.ActivateAccountCommand);
            Assert.IsType<MainViewModel>(app.Current.BindingContext);

            app.CloseAllPopups();
            OpenAccountOptions(app);
            app.Run(app.Vm<AccountOptionsViewModel>().LogoutCommand);
            app.Answer(true);
            app.Run(app.Vm<LoginViewModel>().LoginGoogleCommand);
            Assert.IsType<MainViewModel>(app.Current.BindingContext);
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// The account deleted with a code (a wrong one first) ends on the login page, where
        /// it no longer signs in.
        /// </summary>
        [Fact]
        public void Deleting_the_account_with_a_code_ends_on_the_login_page()
        {
            using var app = new SignedInApp(_server, "dora@example.org");
            OpenAccountOptions(app);
            app.Run(app.Vm<AccountOptionsViewModel>().DeleteAccountCommand);
            app.Answer(true);
            TypeCode(app, app.Email);
            var code = app.Vm<ActivationCodeViewModel>();
            Assert.True(code.IsCompleteState);
            app.Run(code.AcceptCommand);
            Assert.IsType<LoginViewModel>(app.Current.BindingContext);

            SignIn(app, SignedInApp.Password);
            Assert.True(AlertShown(LoginFailed));
            Assert.Empty(app.Errors);
        }
    }
}
