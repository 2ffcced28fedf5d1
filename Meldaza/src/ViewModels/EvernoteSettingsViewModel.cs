/*
 * Shows and edits a user's Evernote export options and lets the user switch the Evernote link off.
 * OnInitialize takes the profile from the navigation parameters and copies its two export flags
 * into this view model, and only then sets _initialized. After that, each change to a flag is
 * written both to ProfileService and back onto the profile object. Removing Evernote rebuilds the
 * profile and returns to the previous page with an EvernoteChange flag.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Popups;
using Meldaza.Resx;
using Meldaza.Services;

namespace Meldaza.ViewModels
{
    public class EvernoteSettingsViewModel : ViewModelBase
    {
        public const string UserParam = nameof(User);

        private UserProfileViewModel _user;
        private bool _evernoteExportFiledNotes;
        private bool _evernoteExportFolderNames;
        /// <summary>
        /// Guards the flag setters so that the values copied in during OnInitialize are not written
        /// back to ProfileService.
        /// </summary>
        private bool _initialized;

        public EvernoteSettingsViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            DeleteEvernoteCommand = new XCommand(OnDeleteEvernoteCommand);
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            User = parameters.GetValue<UserProfileViewModel>(UserParam);

            EvernoteExportFiledNotes = User.EvernoteExportFiledNotes;
            EvernoteExportFolderNames = User.EvernoteExportFolderNames;

            _initialized = true;
        }

        public ICommand DeleteEvernoteCommand { get; }

        public bool HasEvernoteActivated => User?.EvernoteSubscription != null;

        public UserProfileViewModel User
        {
            get => _user;
            // HasEvernoteActivated is derived from User, so its change is announced together with
            // User's.
            set => SetProperty(ref _user, value, UserParam, nameof(HasEvernoteActivated));
        }

        public bool EvernoteExportFiledNotes
        {
            get => _evernoteExportFiledNotes;
            set
            {
                // The write-back happens only when SetProperty reports a real change, so assigning
                // the same value twice does nothing.
                if (SetProperty(ref _evernoteExportFiledNotes, value) && _initialized)
                {
                    ProfileService.EvernoteExportNotesEnabled = value;
                    User.EvernoteExportFiledNotes = value;
                }
            }
        }

        public bool EvernoteExportFolderNames
        {
            get => _evernoteExportFolderNames;
            set
            {
                if (SetProperty(ref _evernoteExportFolderNames, value) && _initialized)
                {
                    ProfileService.EvernoteExportFoldernamesEnabled = value;
                    User.EvernoteExportFolderNames = value;
                }
            }
        }

        private async Task OnDeleteEvernoteCommand()
        {
            if (await DialogServices.DisplayDeleteConfirmationAlertAsync(AppResources.EvernoteSettingsPageDeleteConfirmation))
            {
                ProfileService.EvernoteEnabled = false;

                // EvernoteEnabled is cleared before the profile is rebuilt. If the rebuild fails,
                // it stays false while the page keeps the old User and does not navigate.
                var result = await ExecuteBlocking(UserProfileViewModel.Create, ProfileService, AuthService, BackUpEmailService, ImageService, false);

                if (result.Succeeded)
                {
                    User = result.Result;
                    NavigationParameters navParams = new NavigationParameters();
                    navParams.Add("EvernoteChange", true);
                    await NavigationService.GoBackAsync(navParams);
                }
            }
        }
    }
}
