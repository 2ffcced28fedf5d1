using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using main_shared.ModelsDTO.Calendar;
using Meldaza.Resx;
using Meldaza.ViewModels;
using UXDivers.Grial;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The account pages whose view models the app has but whose pages it lacks, built in code on
    /// one pattern: a column of setting rows, labels, entries and buttons bound to the view model
    /// (the page's binding context, set by the view-model locator), their texts translated.
    /// </summary>
    public abstract class ProfileSettingsPage : ContentPageBase
    {
        protected ProfileSettingsPage(string titleKey)
        {
            SetBinding(TitleProperty, Translate(titleKey));
            Layout = new StackLayout { Spacing = 0 };
            Content = new ScrollView { Content = Layout };
        }

        protected StackLayout Layout { get; }

        protected static Binding Translate(string key) => new TranslateExtension { Key = key }.ProvideValue(null);

        /// <summary>
        /// A row: its translated title, the text bound at textPath, and a tap running the command
        /// at commandPath (Navigation) or a switch bound both ways at switchPath (Switch).
        /// </summary>
        protected ProfileSettingsItem AddRow(string titleKey, string textPath = null, string commandPath = null, string switchPath = null)
        {
            var row = new ProfileSettingsItem { ActionType = switchPath != null ? ProfileSettingType.Switch : commandPath != null ? ProfileSettingType.Navigation : ProfileSettingType.None };
            row.SetBinding(ProfileSettingsItem.TitleProperty, Translate(titleKey));
            if (textPath != null)
                row.SetBinding(ProfileSettingsItem.TextProperty, textPath);
            if (commandPath != null)
                row.SetBinding(ProfileSettingsItem.TappedCommandProperty, commandPath);
            if (switchPath != null)
                row.SetBinding(ProfileSettingsItem.SwitchValueProperty, new Binding(switchPath, BindingMode.TwoWay));
            Layout.Children.Add(row);
            return row;
        }

        protected Label AddLabel(string textKey = null, string path = null)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, textKey != null ? Translate(textKey) : new Binding(path));
            Layout.Children.Add(label);
            return label;
        }

        /// <summary>
        /// An entry on a FormField: its value both ways, its first error under it.
        /// </summary>
        protected Entry AddField(string fieldPath, string placeholderKey, bool isPassword = false)
        {
            var entry = new Entry { IsPassword = isPassword, Keyboard = isPassword ? Keyboard.Default : Keyboard.Email };
            entry.SetBinding(Entry.PlaceholderProperty, Translate(placeholderKey));
            entry.SetBinding(Entry.TextProperty, new Binding(fieldPath + ".Value", BindingMode.TwoWay));
            Layout.Children.Add(entry);
            var error = new Label();
            error.SetBinding(Label.TextProperty, fieldPath + ".ErrorMessage");
            error.SetBinding(IsVisibleProperty, fieldPath + ".HasError");
            Layout.Children.Add(error);
            return entry;
        }

        protected Button AddButton(string textKey, string commandPath, string isEnabledPath = null)
        {
            var button = new Button();
            button.SetBinding(Button.TextProperty, Translate(textKey));
            button.SetBinding(Button.CommandProperty, commandPath);
            if (isEnabledPath != null)
                button.SetBinding(IsEnabledProperty, isEnabledPath);
            Layout.Children.Add(button);
            return button;
        }
    }

    /// <summary>
    /// The account options (AccountOptionsViewModel): picture, e-mail, backup e-mail, password,
    /// language, account deletion and log out.
    /// </summary>
    public class AccountOptionsPage : ProfileSettingsPage
    {
        public AccountOptionsPage() : base(nameof(AppResources.ProfilePageAccountOptions))
        {
            AddRow(nameof(AppResources.AccountOptionsPagePicture), commandPath: nameof(AccountOptionsViewModel.ProfilePictureCommand));
            AddRow(nameof(AppResources.AccountOptionsPageEmail), "User.Email", nameof(AccountOptionsViewModel.EmailCommand));
            AddRow(nameof(AppResources.AccountOptionsPageBackup), "User.BackupEmail", nameof(AccountOptionsViewModel.BackupEmailCommand));
            AddRow(nameof(AppResources.AccountOptionsPageChangePass), commandPath: nameof(AccountOptionsViewModel.ChangePasswordCommand))
                .SetBinding(IsVisibleProperty, new Binding("User.IsExternalUser", converter: (IValueConverter)Application.Current.Resources["NegateBooleanConverter"]));
            AddRow(nameof(AppResources.AccountOptionsPageLanguage), "CurrentLaguage.Name", nameof(AccountOptionsViewModel.LanguageCommand));
            AddRow(nameof(AppResources.AccountOptionsPageDelete), commandPath: nameof(AccountOptionsViewModel.DeleteAccountCommand));
            AddRow(nameof(AppResources.AccountOptionsPageLogout), commandPath: nameof(AccountOptionsViewModel.LogoutCommand));
        }
    }

    /// <summary>
    /// The Evernote export options (EvernoteSettingsViewModel): two switches and the removal.
    /// </summary>
    public class EvernoteSettingsPage : ProfileSettingsPage
    {
        public EvernoteSettingsPage() : base(nameof(AppResources.EvernoteSettingsPage))
        {
            AddRow(nameof(AppResources.EvernoteSettingsPageExportFiledNotes), switchPath: nameof(EvernoteSettingsViewModel.EvernoteExportFiledNotes));
            AddRow(nameof(AppResources.EvernoteSettingsPageExportFolderNames), switchPath: nameof(EvernoteSettingsViewModel.EvernoteExportFolderNames));
            AddButton(nameof(AppResources.EvernoteSettingsPageDeleteEvernote), nameof(EvernoteSettingsViewModel.DeleteEvernoteCommand));
        }
    }

    /// <summary>
    /// A new backup e-mail (CreateBackupEmailViewModel): the address, the password for it, send
    /// the code.
    /// </summary>
    public class CreateBackupEmailPage : ProfileSettingsPage
    {
        public CreateBackupEmailPage() : base(nameof(AppResources.CreateBackupEmailPageAddBackupEmail))
        {
            AddField(nameof(CreateBackupEmailViewModel.Email), nameof(AppResources.CreateBackupEmailPageAddBackupEmailPlaceholder));
            AddLabel(nameof(AppResources.CreateBackupEmailPageBackupEmailCode));
            AddField(nameof(CreateBackupEmailViewModel.Password), nameof(AppResources.StringPassword), true);
            AddButton(nameof(AppResources.EmailSettingsSetEmail), nameof(CreateBackupEmailViewModel.SendCodeCommand), nameof(CreateBackupEmailViewModel.AreCredentialsValid));
        }
    }

    /// <summary>
    /// The e-mails of the account (EmailSettingsViewModel): the primary and the backup one; the
    /// backup becomes the primary (save) or is deleted.
    /// </summary>
    public class EmailSettingsPage : ProfileSettingsPage
    {
        public EmailSettingsPage() : base(nameof(AppResources.EmailSettings))
        {
            AddRow(nameof(AppResources.EmailSettingsPrimary), "User.Email");
            AddRow(nameof(AppResources.EmailSettingsBackup), "User.BackupEmail");
            AddButton(nameof(AppResources.EmailSettingsSave), nameof(EmailSettingsViewModel.SaveCommand));
            AddButton(nameof(AppResources.EmailSettingsDelete), nameof(EmailSettingsViewModel.DeleteCommand));
        }
    }

    /// <summary>
    /// The thanks for a completed profile (ProfileCompletedViewModel).
    /// </summary>
    public class ProfileCompletedPage : ProfileSettingsPage
    {
        public ProfileCompletedPage() : base(nameof(AppResources.ProfilePageMeldaza))
        {
            AddLabel(nameof(AppResources.ProfileQuestionsPageThankYou));
            AddButton(nameof(AppResources.StringOK), nameof(ProfileCompletedViewModel.CloseCommand));
        }
    }

    /// <summary>
    /// Takes or picks the profile picture (EditPicturePopupViewModel).
    /// </summary>
    public class EditPicturePopupPage : ViewModelPopupPage<(Stream ImageStream, bool DeleteImage)>
    {
        private EditPicturePopupPage(EditPicturePopupViewModel vm, PopupHelper<(Stream ImageStream, bool DeleteImage)> helper) : base(vm, helper)
        {
            AddButton(AppResources.EditPicturePopupPageTakeAPicture, nameof(EditPicturePopupViewModel.TakePictureCommand));
            AddButton(AppResources.EditPicturePopupPageChooseAPicture, nameof(EditPicturePopupViewModel.PickPictureCommand));
            AddButton(AppResources.EditPicturePopupPageDelete, nameof(EditPicturePopupViewModel.DeletePictureCommand)).IsVisible = !vm.HideProfileImageDeletion;
            AddButton(AppResources.StringCancel, nameof(EditPicturePopupViewModel.CloseCommand));
        }

        public static Task<(Stream ImageStream, bool DeleteImage)> Show(bool hideProfileImageDeletion, IPopupNavigation navigation)
        {
            var helper = new PopupHelper<(Stream ImageStream, bool DeleteImage)>(navigation);
            var vm = new EditPicturePopupViewModel(helper, hideProfileImageDeletion);
            return Show(new EditPicturePopupPage(vm, helper), helper, navigation);
        }
    }

    /// <summary>
    /// Picks the app's language (SelectLanguagePopupViewModel): a row a language, the current one
    /// ticked.
    /// </summary>
    public class SelectLanguagePopupPage : ViewModelPopupPage<LanguageHelper.Language>
    {
        private SelectLanguagePopupPage(SelectLanguagePopupViewModel vm, PopupHelper<LanguageHelper.Language> helper) : base(vm, helper)
        {
            Layout.Children.Add(new Label { Text = AppResources.SelectLanguageTitle });
            AddPickList(this, Layout, nameof(SelectLanguagePopupViewModel.Languages), nameof(LanguageModelWrapper.Language),
                nameof(SelectLanguagePopupViewModel.SelectCommand), nameof(LanguageModelWrapper.IsSelected));
            AddButton(AppResources.StringCancel, nameof(SelectLanguagePopupViewModel.CloseCommand));
        }

        /// <summary>
        /// The list of a picking popup: a row an item, its text (ticked when tickedPath is true);
        /// a tap runs the popup's command with the item.
        /// </summary>
        internal static void AddPickList(Page popup, StackLayout layout, string itemsPath, string textPath, string commandPath, string tickedPath = null)
        {
            var list = new CollectionView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var name = new Label();
                    name.SetBinding(Label.TextProperty, textPath);
                    var ticked = new Label { Text = "\u2713", IsVisible = false };
                    if (tickedPath != null)
                        ticked.SetBinding(IsVisibleProperty, tickedPath);
                    var row = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { name, ticked } };
                    var tap = new TapGestureRecognizer();
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + commandPath, source: popup));
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                    row.GestureRecognizers.Add(tap);
                    return row;
                })
            };
            list.SetBinding(ItemsView.ItemsSourceProperty, itemsPath);
            layout.Children.Add(list);
        }

        public static Task<LanguageHelper.Language> Show(LanguageHelper.Language currentLanguage, IPopupNavigation navigation)
        {
            var helper = new PopupHelper<LanguageHelper.Language>(navigation);
            var vm = new SelectLanguagePopupViewModel(currentLanguage, helper);
            return Show(new SelectLanguagePopupPage(vm, helper), helper, navigation);
        }
    }

    /// <summary>
    /// Picks the external calendar events go to (SelectCalendarPopupViewModel): a row a calendar.
    /// </summary>
    public class SelectCalendarPopupPage : ViewModelPopupPage<ExternalCalendarDTO>
    {
        private SelectCalendarPopupPage(SelectCalendarPopupViewModel vm, PopupHelper<ExternalCalendarDTO> helper) : base(vm, helper)
        {
            Layout.Children.Add(new Label { Text = AppResources.AccountOptionsPageCalendar });
            SelectLanguagePopupPage.AddPickList(this, Layout, nameof(SelectCalendarPopupViewModel.Calendars), nameof(ExternalCalendarDTO.Title),
                nameof(SelectCalendarPopupViewModel.SelectCalendarCommand));
            AddButton(AppResources.StringCancel, nameof(SelectCalendarPopupViewModel.CloseCommand));
        }

        public static Task<ExternalCalendarDTO> Show(List<ExternalCalendarDTO> calendars, ExternalCalendarDTO selected, IPopupNavigation navigation)
        {
            var helper = new PopupHelper<ExternalCalendarDTO>(navigation);
            var vm = new SelectCalendarPopupViewModel(calendars, selected, helper);
            return Show(new SelectCalendarPopupPage(vm, helper), helper, navigation);
        }
    }
}
