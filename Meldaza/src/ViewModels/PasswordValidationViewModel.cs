/*
 * Collects a new password for sign-up and checks it against a set of password rules each time it
 * changes. When every rule passes and the password is non-empty, it forwards that password and the
 * email received on arrival to the terms-and-conditions page. The email comes in through
 * navigation parameters in OnInitialize. Rules drives both the field's validator and AllSet, so
 * both always agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Common;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Services;

namespace Meldaza.ViewModels
{
    public class PasswordValidationViewModel : ViewModelBase
    {
        public const string EmailParameter = "Email";
        private string _email;


        public PasswordValidationViewModel(INavigationService navigationService)
            : base(navigationService)
        {

            ContinueCommand = new XCommand(OnContinueCommand);
            Rules = PasswordRule.CreateDefaultRules();

            // The change callback evaluates the rules before the validator runs, so the validator
            // reads rule states taken from the current value rather than the previous one.
            Password = new FormField<string>(_ => { OnPasswordsChanged(); }, new Validator<string>(_ => Rules.All(r => r.IsValid)));

        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(EmailParameter)) Email = parameters.GetValue<string>(EmailParameter);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value, EmailParameter);
        }

        public ICommand ContinueCommand { get; }

        public FormField<string> Password { get; }
        public IEnumerable<PasswordRule> Rules { get; }


        public bool AllSet => Rules.All(r => r.IsValid);

        /// <summary>
        /// The rules are evaluated before CheckIsValid because the validator only reads each rule's
        /// IsValid flag. AllSet is computed rather than stored, so it must be raised explicitly for
        /// bindings to refresh.
        /// </summary>
        private void OnPasswordsChanged()
        {
            foreach (var rule in Rules)
                rule.Evaluate(Password.Value);

            Password.CheckIsValid(true, CheckType.Valid);
            RaisePropertyChanged(nameof(AllSet));
        }

        private async Task OnContinueCommand()
        {
            if (!AllSet)
                return;
            
            // Even with every rule valid, navigation happens only when the password is not null or
            // empty.
            if (!string.IsNullOrEmpty(Password.Value))
            {
                // The keys match TermsAndConditionsViewModel's EmailParameter and
                // PasswordParameter constants.
                var nextParams = new NavigationParameters
                {
                    { EmailParameter, Email },
                    { "Password", Password.Value }
                };

                AnalyticService.TrackSignUpStart("meldaza");

                await NavigationService.NavigateAsync(nameof(TermsAndConditionsViewModel), nextParams);
                
            }

        }
    }
}
