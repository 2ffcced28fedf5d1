using DryIoc;
using main_shared.Domain.Services;
using Meldaza.Tests.App;
using Meldaza.Tests.Server;
using Meldaza.ViewModels;
using mobile_handler.Domain.Platform.Handlers;
using UXDivers.Grial;

namespace Meldaza.Tests.Profile
{
    /// <summary>
    /// The profile jobs as a signed-in user does them, from the main page's profile button through the
    /// profile pages' view models down to the settings store and the server stand-in.
    /// </summary>
    [Collection("server")]
    public class ProfileJobsTests
    {
        private readonly StandIn _server;

        public ProfileJobsTests(StandIn server) => _server = server;

        private static T Service<T>() => BlockingBase.GetContainerService().Resolve<T>();

        private static void OpenProfile(SignedInApp app)
        {
            app.Run(app.Vm<MainViewModel>().UserProfileCommand);
            Assert.Equal(app.Email, app.Vm<ProfileViewModel>().User.Email);
        }

        private static void OpenAccountOptions(SignedInApp app)
        {
            OpenProfile(app);
            app.Run(app.Vm<ProfileViewModel>().AccountOptionsCommand);
        }

        /// <summary>
        /// Preferences changed on their page are read back by the page opened again; the language
        /// picked is kept for the next start, where the screens' strings are French.
        /// </summary>
        [Fact]
        public async Task Preferences_are_kept_and_the_language_picked_applies_at_the_next_start()
        {
            using var app = new SignedInApp(_server, "pia@example.org");
            OpenProfile(app);
            app.Run(app.Vm<ProfileViewModel>().PreferencesCommand);
            var preferences = app.Vm<AccountPreferencesViewModel>();
            preferences.IsNotesAutoClassified = !preferences.IsNotesAutoClassified;
            preferences.ScanReminderEnabled = true;
            app.Settle();
            var monday = !preferences.DayValues[1].Selected;
            app.Run(preferences.SelectItemCommand, preferences.DayValues[1]);
            var notes = preferences.IsNotesAutoClassified;

            app.Back();
            app.Run(app.Vm<ProfileViewModel>().PreferencesCommand);
            var again = app.Vm<AccountPreferencesViewModel>();
            Assert.NotSame(preferences, again);
            Assert.Equal(notes, again.IsNotesAutoClassified);
            Assert.True(again.ScanReminderEnabled);
            Assert.Equal(monday, again.DayValues[1].Selected);
            Assert.Equal(monday, (Service<ISharedUserProfileService>().RemindMeToScanDays & 2) != 0);
            // A later start sets the settings up again: the preferences stay.
            Assert.True(Task.Run(() => Service<ISharedUserProfileService>().InitSettingsPlateformAndDeviceAsyncs()).Result);
            Assert.True(Service<ISharedUserProfileService>().RemindMeToScanEnabled);

            app.Back();
            app.Run(app.Vm<ProfileViewModel>().AccountOptionsCommand);
            Assert.Equal("en", app.Vm<AccountOptionsViewModel>().CurrentLaguage?.Locale);
            app.Run(app.Vm<AccountOptionsViewModel>().LanguageCommand);
            var languages = app.Popup<SelectLanguagePopupViewModel>();
            app.Run(languages.SelectCommand, languages.Languages.Single(l => l.Id == "fr"));
            app.Answer(true);
            var stored = await Service<IMobilePlatformHandler>().GetLanguageFromSecureStorage();
            Assert.Equal("fr", stored);
            try
            {
                Assert.True(LanguageHelper.SetAppUILanguage(stored));
                var label = new Xamarin.Forms.Label();
                label.SetBinding(Xamarin.Forms.Label.TextProperty, new TranslateExtension { Key = "ProfilePageAccountOptions" }.ProvideValue(null));
                Assert.Equal("OPTIONS DU COMPTE", label.Text);
            }
            finally
            {
                LanguageHelper.SetAppUILanguage("en");
            }
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// With Evernote on, its settings page switches the export options off and on, and its
        /// removal turns Evernote off, which the preferences show on return.
        /// </summary>
        [Fact]
        public void The_evernote_settings_switch_and_remove_evernote()
        {
            using var app = new SignedInApp(_server, "eva@example.org");
            var profile = Service<ISharedUserProfileService>();
            profile.EvernoteEnabled = true;
            OpenProfile(app);
            app.Run(app.Vm<ProfileViewModel>().PreferencesCommand);
            app.Run(app.Vm<AccountPreferencesViewModel>().EvernoteCommand);
            var evernote = app.Vm<EvernoteSettingsViewModel>();
            evernote.EvernoteExportFiledNotes = false;
            Assert.False(profile.EvernoteExportNotesEnabled);
            evernote.EvernoteExportFiledNotes = true;
            Assert.True(profile.EvernoteExportNotesEnabled);

            app.Run(evernote.DeleteEvernoteCommand);
            app.Answer(true);
            Assert.False(profile.EvernoteEnabled);
            Assert.False(app.Vm<AccountPreferencesViewModel>().EvernoteAvailable);
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// An image picked from the device on the profile picture page becomes the user's picture:
        /// the page shows it (kept by the profile service, which uploads it to blob storage).
        /// </summary>
        [Fact]
        public void A_picked_image_becomes_the_users_picture()
        {
            using var app = new SignedInApp(_server, "pat@example.org");
            var inbox = Directory.CreateDirectory(Path.Combine(app.Home, "Documents", "pick-inbox")).FullName;
            File.WriteAllBytes(Path.Combine(inbox, "face.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
            OpenAccountOptions(app);
            app.Run(app.Vm<AccountOptionsViewModel>().ProfilePictureCommand);
            var picture = app.Vm<ProfilePictureViewModel>();
            app.Run(picture.EditPictureCommand);
            app.Run(app.Popup<EditPicturePopupViewModel>().PickPictureCommand);

            Assert.False(string.IsNullOrEmpty(picture.User.Image));
            Assert.Equal(File.ReadAllBytes(Path.Combine(inbox, "face.jpg")), File.ReadAllBytes(picture.User.Image));
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// A backup e-mail is created with its password, confirmed with the mailed code (a wrong
        /// one refused first), exchanged with the account's e-mail, then deleted.
        /// </summary>
        [Fact]
        public void A_backup_email_is_created_confirmed_exchanged_and_deleted()
        {
            using var app = new SignedInApp(_server, "bea@example.org");
            OpenAccountOptions(app);
            var code = SendBackupCode(app, "bea.backup@example.org");
            var mailed = _server.Code("bea.backup@example.org");
            code.Code = mailed.Substring(0, 5) + (mailed[5] == '0' ? '1' : '0');
            app.Run(code.ActivateAccountCommand);
            app.Answer(true);
            Assert.IsType<ActivationCodeViewModel>(app.Current.BindingContext);
            code.Code = mailed;
            app.Run(code.ActivateAccountCommand);
            var options = app.Vm<AccountOptionsViewModel>();
            Assert.Equal("bea.backup@example.org", options.User.BackupEmail);

            app.Run(options.EmailCommand);
            app.Run(app.Vm<EmailSettingsViewModel>().SaveCommand);
            options = app.Vm<AccountOptionsViewModel>();
            Assert.Equal("bea.backup@example.org", options.User.Email);
            Assert.Equal("bea@example.org", options.User.BackupEmail);

            app.Run(options.EmailCommand);
            app.Run(app.Vm<EmailSettingsViewModel>().DeleteCommand);
            app.Answer(true);
            Assert.False(app.Vm<AccountOptionsViewModel>().User.HasBackupEmail);
            var state = File.ReadAllText(Path.Combine(_server.Folder, "state.json"));
            Assert.DoesNotContain("bea@example.org", state);
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// After an exchange (and the old e-mail's removal as backup), a new backup e-mail is
        /// created for the account's new e-mail: its code is mailed and asked for.
        /// </summary>
        [Fact]
        public void A_backup_email_is_created_again_after_an_exchange()
        {
            using var app = new SignedInApp(_server, "s26-bex@example.com");
            OpenAccountOptions(app);
            var code = SendBackupCode(app, "s26-bex.first@example.com");
            code.Code = _server.Code("s26-bex.first@example.com");
            app.Run(code.ActivateAccountCommand);
            app.Run(app.Vm<AccountOptionsViewModel>().EmailCommand);
            app.Run(app.Vm<EmailSettingsViewModel>().SaveCommand);
            app.Run(app.Vm<AccountOptionsViewModel>().EmailCommand);
            app.Run(app.Vm<EmailSettingsViewModel>().DeleteCommand);
            app.Answer(true);

            SendBackupCode(app, "s26-bex.second@example.com");
            Assert.Equal(6, _server.Code("s26-bex.second@example.com").Length);
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// From the account options: the backup e-mail page creates the address given, and the
        /// success alert leads to the activation code page.
        /// </summary>
        private static ActivationCodeViewModel SendBackupCode(SignedInApp app, string email)
        {
            app.Run(app.Vm<AccountOptionsViewModel>().BackupEmailCommand);
            var create = app.Vm<CreateBackupEmailViewModel>();
            create.Email.Value = email;
            create.Password.Value = "backup-pass-1";
            app.Run(create.SendCodeCommand);
            app.Answer(true);
            app.CloseAllPopups();
            return app.Vm<ActivationCodeViewModel>();
        }
    }
}
