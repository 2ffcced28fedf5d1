using main_shared.Domain.Services;
using main_shared.Services;
using Meldaza.Services;
using Meldaza.ViewModels;
using Prism.DryIoc;
using Prism.Ioc;
using Xamarin.Forms;

namespace Meldaza
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// The pages under the keys the app navigates by (the view model's class name), and the
        /// services App and BlockingBase resolve. The platform initializer has registered its
        /// own before (ISharedIOCContainerService with the platform services in it).
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered under its class name, so navigation paths can wrap a page in a
            // NavigationPage.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            // Every page below is keyed by its view model's class name, not the page's. Navigating
            // by a page name finds no registration. Renaming a view model class changes its key,
            // so every navigation string that uses it must change too.
            containerRegistry.RegisterForNavigation<LoginPage, LoginViewModel>(nameof(LoginViewModel));
            containerRegistry.RegisterForNavigation<MainPage, MainViewModel>(nameof(MainViewModel));
            containerRegistry.RegisterForNavigation<ActivationCodePage, ActivationCodeViewModel>(nameof(ActivationCodeViewModel));
            containerRegistry.RegisterForNavigation<TermsAndConditionsPage, TermsAndConditionsViewModel>(nameof(TermsAndConditionsViewModel));
            containerRegistry.RegisterForNavigation<EmailValidationPage, EmailValidationViewModel>(nameof(EmailValidationViewModel));
            containerRegistry.RegisterForNavigation<PasswordValidationPage, PasswordValidationViewModel>(nameof(PasswordValidationViewModel));
            containerRegistry.RegisterForNavigation<NewPasswordPage, NewPasswordViewModel>(nameof(NewPasswordViewModel));
            containerRegistry.RegisterForNavigation<AccountPreferencesPage, AccountPreferencesViewModel>(nameof(AccountPreferencesViewModel));
            containerRegistry.RegisterForNavigation<CardOrNoteDetailPage, CardOrNoteDetailViewModel>(nameof(CardOrNoteDetailViewModel));
            containerRegistry.RegisterForNavigation<CardOrNoteDetailEditionPage, CardOrNoteDetailEditionViewModel>(nameof(CardOrNoteDetailEditionViewModel));
            containerRegistry.RegisterForNavigation<SelectCardOrNoteFilesPage, SelectCardOrNoteFilesViewModel>(nameof(SelectCardOrNoteFilesViewModel));
            containerRegistry.RegisterForNavigation<LinkCardOrNoteToEventPage, LinkCardOrNoteToEventViewModel>(nameof(LinkCardOrNoteToEventViewModel));
            containerRegistry.RegisterForNavigation<CalendarSchedulerPage, CalendarSchedulerViewModel>(nameof(CalendarSchedulerViewModel));
            containerRegistry.RegisterForNavigation<CalendarEventPage, CalendarEventViewModel>(nameof(CalendarEventViewModel));
            containerRegistry.RegisterForNavigation<CalendarPastEventPage, CalendarPastEventViewModel>(nameof(CalendarPastEventViewModel));
            containerRegistry.RegisterForNavigation<CalendarEventAttachmentsPage, CalendarEventAttachmentsViewModel>(nameof(CalendarEventAttachmentsViewModel));
            containerRegistry.RegisterForNavigation<AvailableCalendarsPage, AvailableCalendarsViewModel>(nameof(AvailableCalendarsViewModel));
            containerRegistry.RegisterForNavigation<AgendasPage, AgendasViewModel>(nameof(AgendasViewModel));
            containerRegistry.RegisterForNavigation<DairyFolderPage, DairyFolderViewModel>(nameof(DairyFolderViewModel));
            containerRegistry.RegisterForNavigation<DairyDetailPage, DairyDetailViewModel>(nameof(DairyDetailViewModel));
            containerRegistry.RegisterForNavigation<SharedCardOrNoteDetailPage, SharedCardOrNoteDetailViewModel>(nameof(SharedCardOrNoteDetailViewModel));
            containerRegistry.RegisterForNavigation<SingleFlashcardDetailSearchPage, SingleFlashcardDetailSearchViewModel>(nameof(SingleFlashcardDetailSearchViewModel));
            containerRegistry.RegisterForNavigation<SearchPage, SearchViewModel>(nameof(SearchViewModel));
            containerRegistry.RegisterForNavigation<DateSelectionPage, DateSelectionViewModel>(nameof(DateSelectionViewModel));
            containerRegistry.RegisterForNavigation<FlashcardQuizResultPage, FlashcardQuizResultViewModel>(nameof(FlashcardQuizResultViewModel));
            containerRegistry.RegisterForNavigation<ProfilePage, ProfileViewModel>(nameof(ProfileViewModel));
            containerRegistry.RegisterForNavigation<AccountOptionsPage, AccountOptionsViewModel>(nameof(AccountOptionsViewModel));
            containerRegistry.RegisterForNavigation<ProfilePicturePage, ProfilePictureViewModel>(nameof(ProfilePictureViewModel));
            containerRegistry.RegisterForNavigation<EvernoteSettingsPage, EvernoteSettingsViewModel>(nameof(EvernoteSettingsViewModel));
            containerRegistry.RegisterForNavigation<CreateBackupEmailPage, CreateBackupEmailViewModel>(nameof(CreateBackupEmailViewModel));
            containerRegistry.RegisterForNavigation<EmailSettingsPage, EmailSettingsViewModel>(nameof(EmailSettingsViewModel));
            containerRegistry.RegisterForNavigation<ProfileCompletedPage, ProfileCompletedViewModel>(nameof(ProfileCompletedViewModel));
            containerRegistry.RegisterForNavigation<CardOrNoteFolderDetailPage, CardOrNoteFolderDetailViewModel>(nameof(CardOrNoteFolderDetailViewModel));
            containerRegistry.RegisterForNavigation<CardOrNoteProgressRevisionPage, CardOrNoteProgressRevisionViewModel>(nameof(CardOrNoteProgressRevisionViewModel));
            containerRegistry.RegisterForNavigation<FlashcardFolderDetailPage, FlashcardFolderDetailViewModel>(nameof(FlashcardFolderDetailViewModel));
            containerRegistry.RegisterForNavigation<FlashcardDeckPage, FlashcardDeckViewModel>(nameof(FlashcardDeckViewModel));
            containerRegistry.RegisterForNavigation<FlashCardStudySessionPage, FlashCardStudySessionViewModel>(nameof(FlashCardStudySessionViewModel));
            containerRegistry.RegisterForNavigation<FlashcardQuizPage, FlashcardQuizViewModel>(nameof(FlashcardQuizViewModel));
            containerRegistry.RegisterForNavigation<FlashCardProgressChartPage, FlashCardProgressChartViewModel>(nameof(FlashCardProgressChartViewModel));
            containerRegistry.RegisterForNavigation<SingleFlashcardDetailPage, SingleFlashcardDetailViewModel>(nameof(SingleFlashcardDetailViewModel));
            containerRegistry.RegisterForNavigation<SharedFlashcardDeckPage, SharedFlashcardDeckViewModel>(nameof(SharedFlashcardDeckViewModel));
            containerRegistry.RegisterForNavigation<SubFolderPage, SubFolderViewModel>(nameof(SubFolderViewModel));
            containerRegistry.RegisterForNavigation<TrashPage, TrashViewModel>(nameof(TrashViewModel));
            containerRegistry.RegisterForNavigation<SharedFolderPage, SharedFolderViewModel>(nameof(SharedFolderViewModel));
            containerRegistry.RegisterForNavigation<RecentFolderPage, RecentFolderViewModel>(nameof(RecentFolderViewModel));
            containerRegistry.RegisterForNavigation<UnfiledFolderPage, UnfiledFolderViewModel>(nameof(UnfiledFolderViewModel));
            containerRegistry.RegisterForNavigation<WithReminderFolderPage, WithReminderFolderViewModel>(nameof(WithReminderFolderViewModel));
            containerRegistry.RegisterForNavigation<MemoFolderDetailPage, MemoFolderDetailViewModel>(nameof(MemoFolderDetailViewModel));
            containerRegistry.RegisterForNavigation<MemoDetailPage, MemoDetailViewModel>(nameof(MemoDetailViewModel));
            containerRegistry.RegisterForNavigation<NotificationCenterPage, NotificationCenterViewModel>(nameof(NotificationCenterViewModel));
            containerRegistry.RegisterForNavigation<NotificationCenterWebViewPage, NotificationCenterWebViewViewModel>(nameof(NotificationCenterWebViewViewModel));
            containerRegistry.RegisterForNavigation<ContactListPage, ContactListViewModel>(nameof(ContactListViewModel));
            // A contact's page: its view model is made from the contact handed over
            containerRegistry.RegisterForNavigation<ContactPage>(nameof(ContactViewModel));

            // Singleton: every view model gets the same notifier, so a change posted by one
            // reaches the subscribers in the others.
            containerRegistry.RegisterSingleton<IModelChangeNotifier, ModelChangeNotifier>();
            // One instance is built by hand so the container and DependencyService hand out the
            // same dialogs object; registering the type in each place would give two.
            var dialogServices = new DialogServices();
            // Registered as an instance, so every IDialogServices resolved is this object.
            containerRegistry.RegisterInstance<IDialogServices>(dialogServices);
            // The trash view model gets the same dialogs as the system alert, through DependencyService
            DependencyService.RegisterSingleton<IAlertService>(dialogServices);
            // Singleton: one PDF service for the app's lifetime.
            containerRegistry.RegisterSingleton<IPDFService, PDFService>();
            // The platform initializer runs before this and may already have added its own
            // container service holding the platform services. Registering again here would
            // replace it, so this default is added only when none exists.
            if (!containerRegistry.IsRegistered(typeof(ISharedIOCContainerService)))
            {
                containerRegistry.RegisterInstance<ISharedIOCContainerService>(new SharedIOCContainerService());
            }
        }
    }
}
