using Meldaza.Resx;
using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The sign-up's first step (EmailValidationViewModel): the address, checked as typed.
    /// </summary>
    public class EmailValidationPage : ProfileSettingsPage
    {
        /// <summary>
        /// The header and every other text are passed as resource key names through nameof.
        /// Renaming a key or a view-model member then breaks the build instead of leaving a
        /// dangling name string.
        /// </summary>
        public EmailValidationPage() : base(nameof(AppResources.EmailValidationPageHeyThere))
        {
            AddLabel(nameof(AppResources.EmailValidationPageWhatsYourEmailAddress));
            AddField(nameof(EmailValidationViewModel.Email), nameof(AppResources.StringEmail));
            // The view-model names go in as nameof strings for the base page to use, so renaming a
            // property needs no change here.
            AddButton(nameof(AppResources.StringContinue), nameof(EmailValidationViewModel.ContinueCommand), nameof(EmailValidationViewModel.AreCredentialsValid));
        }
    }

    /// <summary>
    /// The sign-up's second step (PasswordValidationViewModel): the password and the rules it
    /// meets, each marked as it is typed.
    /// </summary>
    public class PasswordValidationPage : ProfileSettingsPage
    {
        public PasswordValidationPage() : base(nameof(AppResources.PasswordValidationPageAwesome))
        {
            AddLabel(nameof(AppResources.PasswordValidationPageNowWeNeedPassword));
            AddField(nameof(PasswordValidationViewModel.Password), nameof(AppResources.PasswordValidationPagePasswordPlaceholder), true);
            // Rules is bound through the page's binding context, so the list follows the view
            // model as the password changes.
            var rules = new ValidationRulesView();
            rules.SetBinding(ValidationRulesView.RulesProperty, nameof(PasswordValidationViewModel.Rules));
            // Children go in the order they are added, which puts the rules between the field and
            // the Continue button.
            Layout.Children.Add(rules);
            AddButton(nameof(AppResources.PasswordValidationPageContinueButtonText), nameof(PasswordValidationViewModel.ContinueCommand), nameof(PasswordValidationViewModel.AllSet));
        }
    }

    /// <summary>
    /// The new password after a recovery code (NewPasswordViewModel): typed twice, on the rules.
    /// </summary>
    public class NewPasswordPage : ProfileSettingsPage
    {
        public NewPasswordPage() : base(nameof(AppResources.NewPasswordPageNewPassword))
        {
            AddLabel(nameof(AppResources.NewPasswordPageWriteNewPassword));
            AddField(nameof(NewPasswordViewModel.Password), nameof(AppResources.NewPasswordPageNewPasswordPlaceholder), true);
            // Both fields share one placeholder key, so the two entries look alike on screen.
            AddField(nameof(NewPasswordViewModel.ConfirmPassword), nameof(AppResources.NewPasswordPageNewPasswordPlaceholder), true);
            var rules = new ValidationRulesView();
            rules.SetBinding(ValidationRulesView.RulesProperty, nameof(NewPasswordViewModel.Rules));
            Layout.Children.Add(rules);
            AddButton(nameof(AppResources.StringValidate), nameof(NewPasswordViewModel.ChangePasswordCommand), nameof(NewPasswordViewModel.AllSet));
        }
    }
}
