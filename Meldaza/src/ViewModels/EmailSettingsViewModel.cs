/*
 * Backs the e-mail settings page for a user who has a backup address. It can make the backup
 * address the primary one or delete the backup. After either succeeds, it goes back with a
 * parameter that AccountOptionsViewModel checks before reloading the user. Saving is enabled only
 * while EmailType is Backup.
 */
using oauth_shared.Services.OpenAPI.v2;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Meldaza.Helpers;
using Meldaza.Helpers.Services;
using Meldaza.Resx;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Meldaza.ViewModels
{
    public class EmailSettingsViewModel : ViewModelBase
    {
        public const string UserParam = "User";
        private UserProfileViewModel _user;
        private EmailType _emailType;

        public EmailSettingsViewModel(INavigationService navigationService) : base(navigationService, null)
        {
            SaveCommand = new XCommand(OnSaveCommand);
            DeleteCommand = new XCommand(OnDeleteCommand);
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            User = parameters.GetValue<UserProfileViewModel>(UserParam);
        }

        public ICommand SaveCommand { get; }
        public ICommand DeleteCommand { get; }

        public UserProfileViewModel User
        {
            get => _user;
            // UserParam is "User", so the change notification goes out under the User property
            // name.
            set => SetProperty(ref _user, value, UserParam);
        }

        public EmailType EmailType
        {
            get => _emailType;
            // The notification is raised under CanSave, so bindings on CanSave are evaluated again
            // whenever the selected type changes.
            set => SetProperty(ref _emailType, value, nameof(CanSave));
        }

        public bool CanSave => EmailType == EmailType.Backup;

        private async Task OnSaveCommand()
        {
            // Asks the service to make User.BackupEmail the new primary address, passing the
            // current primary as well.
            var result = await ExecuteBlocking(() => BackUpEmailService.ExchangeBackUpEmailAsNewPrimaryEmail(User.BackupEmail, User.Email));

            if (result.Result == ExchangeBackUpStatusType.SUCCESS_EXCHANGED_INFO)
            {
                var parameters = new NavigationParameters
                    {
                        { UserParam, User }
                    };
                // Returning User under UserParam is the signal AccountOptionsViewModel uses to
                // rebuild its profile. With any other status the page stays open.
                await NavigationService.GoBackAsync(parameters);
            }
        }

        private async Task OnDeleteCommand()
        {
            if (await DialogServices.DisplayDeleteConfirmationAlertAsync(AppResources.EmailSettingsPagePopUpDelete))
            {
                var result = await ExecuteBlocking(() => BackUpEmailService.DeleteBackupEmail(User.BackupEmail));
                if (result.Result == DeletionBackUpStatusType.Success)
                {
                    var nav = new NavigationParameters();
                    // The previous page reloads the user when it finds this key, since the backup
                    // address is gone.
                    nav.Add("EmailSettingsChanged", true);
                    await NavigationService.GoBackAsync(nav);
                }
            }
        }

    }

    public enum EmailType
    {
        Primary = 0,
        Backup = 1
    }
}
