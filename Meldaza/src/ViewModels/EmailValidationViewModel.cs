/*
 * Validates the single email field of a page and exposes whether it passes through
 * AreCredentialsValid. Validity comes from a FormGroup wrapping the field, whose validator uses
 * EmailHelper.IsValid. Every change to the field normalizes its value and tells the view to
 * re-read the validity flag.
 */
using System;
using System.Windows.Input;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Resx;
using Meldaza.Views;
using System.Runtime.CompilerServices;
using oauth_shared.Services.OpenAPI.v1;

namespace Meldaza.ViewModels
{
    public partial class EmailValidationViewModel : ViewModelBase
    {
        private readonly FormGroup _form;

        #region Constructors

        public EmailValidationViewModel(INavigationService navigationService) : base(navigationService)
        {
            ContinueCommand = new XCommand(OnContinueCommand);

            Email = new FormField<string>(OnFormFieldChanged,
                new Validator<string>(EmailHelper.IsValid, AppResources.EmailValidationPageInvalidEmail));

            _form = new FormGroup(Email);
        }       
        #endregion

        #region Properties

        /// <summary>
        /// Computed on each read, so it depends on the RaisePropertyChanged call in
        /// OnFormFieldChanged to refresh bindings.
        /// </summary>
        public bool AreCredentialsValid => _form.CheckIsValid(true);
        public ICommand ContinueCommand { get; }
        public FormField<string> Email { get; }


        #endregion

        #region Actions

        private void OnFormFieldChanged(FormField<string> field)
        {
            field.Value = RemoveEmailSpacesToLowerChar(field.Value);
            RaisePropertyChanged(nameof(AreCredentialsValid));
        }
        private string RemoveEmailSpacesToLowerChar(string Email)
        {
            return Email.ToLowerInvariant().TrimStart().TrimEnd();
        }
          
        #endregion
    }
}
