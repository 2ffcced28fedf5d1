using DryIoc;
using main_shared.Domain.Services;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Tests.App;
using Meldaza.Tests.Server;
using Meldaza.ViewModels;
using Meldaza.ViewModels.GeneralPopups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Meldaza.Tests.NotesAndCards
{
    /// <summary>
    /// The note and card jobs as a new user does them: a note of two pages scanned through the main page's
    /// camera, its folder opened from the main page and the note from the folder, then its pages
    /// edited, previewed, shared, linked to an event and given a reminder.
    /// </summary>
    [Collection("server")]
    public class NotesAndCardsJobsTests
    {
        private readonly StandIn _server;

        public NotesAndCardsJobsTests(StandIn server) => _server = server;

        /// <summary>Scans a note of two pages (the camera opened from the main page) and returns the app on the main page.</summary>
        private SignedInApp ScannedNote(string email, int notes = 1)
        {
            var app = new SignedInApp(_server, email);
            for (int note = 0; note < notes; note++)
                app.ScanNote("Biology", 2);
            return app;
        }

        /// <summary>The scanned note opened from its folder on the main page.</summary>
        private static CardOrNoteDetailViewModel OpenNote(SignedInApp app)
        {
            app.Run(app.Vm<MainViewModel>().Items.Single().ItemTappedCommand);
            app.Run(app.Vm<CardOrNoteFolderDetailViewModel>().Items.Single().ItemTappedCommand);
            return app.Vm<CardOrNoteDetailViewModel>();
        }

        /// <summary>The app's English string (its resources are internal).</summary>
        private static string S(string key) => new System.Resources.ResourceManager("Meldaza.Resx.AppResources", typeof(Meldaza.App).Assembly).GetString(key);

        private static T Service<T>() => BlockingBase.GetContainerService().Resolve<T>();

        /// <summary>Taps the button of that text on the popup on top (an options sheet's entry).</summary>
        private static void Tap(SignedInApp app, string text)
        {
            IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));
            var button = All(PopupNavigation.Instance.PopupStack.Last()).OfType<Button>().First(b => b.Text == text);
            app.Run(button.Command, button.CommandParameter);
        }

        /// <summary>The scanned note's options (its "..." in the folder).</summary>
        private static void NoteMenu(SignedInApp app, string option)
        {
            app.Run(app.Vm<MainViewModel>().Items.Single().ItemTappedCommand);
            app.Run(app.Vm<CardOrNoteFolderDetailViewModel>().Items.Single().ItemDotsTappedCommand);
            Tap(app, S(option));
        }

        /// <summary>The note opens on its two pages; the revision state picked is kept.</summary>
        [Fact]
        public async Task A_scanned_note_opens_on_its_pages_and_its_revision_state_is_kept()
        {
            using var app = ScannedNote("open@example.org");
            var detail = OpenNote(app);
            Assert.Equal(2, detail.Pages.Count);
            Assert.Equal(detail.Pages[0], detail.CurrentPage);
            app.Run(detail.OpenStatusCommand);
            var states = app.Popup<RevisionStatusPopupViewModel>().States;
            var revised = states.Last();
            app.Run(revised.TapCommand, revised);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            var note = await Service<ISharedNotesService>().GetByIdAsync(detail.CurrentCardOrNote.Id);
            Assert.Equal(detail.CurrentCardOrNote.RevisionValue, note.RevisionValue);
            Assert.Equal((int)revised.RevisionValue, note.RevisionValue);

            // A state's name renamed alone is kept; cleared, in the popup opened again, it is its default again.
            var translation = Service<ISharedTranslationService>();
            app.Run(detail.OpenStatusCommand);
            var popup = app.Popup<RevisionStatusPopupViewModel>();
            app.Run(popup.EditCommand);
            popup.States[0].Term = "Got it";
            app.Run(popup.SaveCommand);
            Assert.Equal("Got it", translation.NoteRevisedText);
            app.Run(popup.CancelCommand);
            app.Run(detail.OpenStatusCommand);
            popup = app.Popup<RevisionStatusPopupViewModel>();
            app.Run(popup.EditCommand);
            popup.States[0].Term = "";
            Assert.True(popup.IsSomethingModified);
            app.Run(popup.SaveCommand);
            Assert.Equal(S("StringRevisedNotesTerm"), translation.NoteRevisedText);
            Assert.Empty(app.Errors);
        }

        /// <summary>A pinch spreading the page shown zooms it, closing it unzooms it.</summary>
        [Fact]
        public void A_pinch_zooms_the_page_shown()
        {
            using var app = ScannedNote("s24-zoom@example.com");
            var detail = OpenNote(app);
            app.Pinch("pinch ZoomView", 2);
            Assert.True(detail.IsZoomed);
            app.Pinch("pinch ZoomView", 0.5);
            Assert.False(detail.IsZoomed);
        }

        /// <summary>The folder's progress report: the shares of its notes' revision states and the global score.</summary>
        [Fact]
        public void A_folders_progress_report_shows_the_shares_of_its_notes_states()
        {
            using var app = ScannedNote("s27-progress@example.com");
            var detail = OpenNote(app);
            app.Run(detail.OpenStatusCommand);
            var inProgress = app.Popup<RevisionStatusPopupViewModel>().States[1];
            app.Run(inProgress.TapCommand, inProgress);
            app.Back();
            app.Run(app.Vm<CardOrNoteFolderDetailViewModel>().ShowProgressCommand);
            var score = app.Vm<CardOrNoteProgressRevisionViewModel>().Score;
            Assert.Equal(100, score.InProgressScore);
            Assert.Equal(50, score.GlobalScore);
            Assert.Empty(app.Errors);
        }

        /// <summary>A photo picked is added as a page, then the first page is deleted.</summary>
        [Fact]
        public async Task A_photo_is_added_to_the_note_and_a_page_deleted()
        {
            using var app = ScannedNote("edit@example.org");
            var detail = OpenNote(app);
            app.Run(detail.EditCommand);
            var edition = app.Vm<CardOrNoteDetailEditionViewModel>();
            var pick = Directory.CreateDirectory(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "pick-inbox")).FullName;
            File.Copy(Path.Combine(app.Home, "scan", "page1.png"), Path.Combine(pick, "photo.png"));
            app.Run(edition.AddImageCommand);
            Assert.Equal(3, edition.Pages.Count);

            var first = edition.Pages[0].Id;
            app.Run(edition.PageSelectionCommand, edition.Pages[0]);
            app.Run(edition.DeletePagesCommand);
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                app.Answer(true);
            Assert.Equal(2, edition.Pages.Count);
            var stored = await Service<ISharedNotesService>().ListOfNotePagesForNoteAsync(detail.CurrentCardOrNote.Id);
            Assert.Equal(2, stored.Count());
            Assert.DoesNotContain(stored, p => p.Id == first);
            Assert.Empty(app.Errors);
        }

        /// <summary>The folder's "browse" lists its note in the preview popup.</summary>
        [Fact]
        public void A_folders_notes_are_previewed()
        {
            using var app = ScannedNote("preview@example.org");
            app.Run(app.Vm<MainViewModel>().Items.Single().ItemDotsTappedCommand);
            Tap(app, S("NoteAndCardContextActionMenuBrowseFolderContent"));
            var preview = app.Popup<CardOrNoteBrowsingPopupViewModel>();
            Assert.Single(preview.Items);
            Assert.Empty(app.Errors);
        }

        /// <summary>The note is shared as a PDF of its two pages.</summary>
        [Fact]
        public void A_note_is_shared_as_a_pdf_of_its_pages()
        {
            using var app = ScannedNote("pdf@example.org");
            NoteMenu(app, "NoteAndCardContextActionMenuShareAsPDF");
            var pdf = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(app.Home, "Documents", "exportpdf"), "*.pdf")));
            Assert.StartsWith("%PDF", pdf);
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(pdf, @"/Type\s*/Page\b").Count);
            Assert.Empty(app.Errors);
        }

        /// <summary>The note is linked to the day's event picked on the link page.</summary>
        [Fact]
        public async Task A_note_is_linked_to_an_event_of_the_day()
        {
            using var app = ScannedNote("link@example.org");
            var events = Service<ISharedCalendarEventService>();
            var start = new DateTimeOffset(DateTime.Today.AddHours(12));
            var lesson = await events.CreateCalendarEventOfTypeNoteEvent(new main_shared.ModelsDTO.CalendarEventDTO { Type = CalendarType.NoteEvent, Title = "Biology lesson", StartDate = start, EndDate = start.AddHours(1) });
            NoteMenu(app, "NoteAndCardContextActionMenuModelLink");
            var link = app.Vm<LinkCardOrNoteToEventViewModel>();
            var choice = Assert.Single(link.SelectableEvents);
            Assert.False(choice.IsSelected);
            app.Run(link.CheckCommand, choice);
            app.Run(link.LinkNoteToEventCommand);
            var note = app.Vm<CardOrNoteFolderDetailViewModel>().Items.Single().GetDto();
            Assert.True(await events.IsCardOrNoteLinkedToEvent(note, lesson));
            Assert.Empty(app.Errors);
        }

        /// <summary>A reminder set on the page shown is stored and the page shows it.</summary>
        [Fact]
        public async Task A_reminder_set_on_a_page_is_kept()
        {
            using var app = ScannedNote("remind@example.org");
            var detail = OpenNote(app);
            app.Run(detail.SetReminderCommand);
            var picker = app.Popup<ReminderPopupViewModel>();
            picker.SelectedDate[0] = new Meldaza.Models.PickerDisplayDate("tomorrow", DateTime.Today.AddDays(1));
            app.Run(picker.OkCommand);
            Assert.NotNull(await Service<ISharedReminderService>().GetNotePageReminder(detail.CurrentPage.Id));
            Assert.True(detail.HasReminder);
            Assert.Empty(app.Errors);
        }

        /// <summary>The folder's notes: the one edited is the one of the pages given.</summary>
        private static CardOrNoteDetailEditionViewModel Edit(SignedInApp app, int pages)
        {
            app.Run(app.Vm<MainViewModel>().Items.Single().ItemTappedCommand);
            app.Run(app.Vm<CardOrNoteFolderDetailViewModel>().Items.First(n => n.GetDto().Count == pages).ItemTappedCommand);
            app.Run(app.Vm<CardOrNoteDetailViewModel>().EditCommand);
            return app.Vm<CardOrNoteDetailEditionViewModel>();
        }

        /// <summary>A page of the other note is copied in, another moved in (it leaves the other note).</summary>
        [Fact]
        public async Task Pages_of_another_note_are_copied_and_moved_in()
        {
            using var app = ScannedNote("copy@example.org", 2);
            var edition = Edit(app, 2);
            void Pick(bool copy, int page)
            {
                app.Run(edition.AddFileCommand);
                var select = app.Vm<SelectCardOrNoteFilesViewModel>();
                var pages = select.Items.Single(g => g.Id != edition.CurrentCardOrNote.Id);
                app.Run(select.PageSelectionCommand, pages[page]);
                Assert.True(select.ShowOptions);
                app.Run(copy ? select.CopyFilesCommand : select.MoveNotesCommand);
                Assert.Same(edition, app.Vm<CardOrNoteDetailEditionViewModel>());
            }
            Pick(true, 0);
            Assert.Equal(3, edition.Pages.Count);
            Pick(false, 1);
            Assert.Equal(4, edition.Pages.Count);
            var notes = Service<ISharedNotesService>();
            Assert.Equal(4, (await notes.ListOfNotePagesForNoteAsync(edition.CurrentCardOrNote.Id)).Count());
            var otherId = (await notes.ListOfNoteBrowsingAsync(edition.CurrentCardOrNote.FolderId)).Single(n => n.Id != edition.CurrentCardOrNote.Id).Id;
            Assert.Single(await notes.ListOfNotePagesForNoteAsync(otherId));
            Assert.Empty(app.Errors);
        }

        /// <summary>The first page dragged onto the second: the order is stored.</summary>
        [Fact]
        public async Task A_page_dragged_onto_another_is_reordered()
        {
            using var app = ScannedNote("reorder@example.org");
            var edition = Edit(app, 2);
            var (first, second) = (edition.Pages[0], edition.Pages[1]);
            app.Run(edition.DraggedCommand, first);
            app.Run(edition.DraggedOverCommand, second);
            app.Run(edition.DroppedCommand, second);
            Assert.Equal(new[] { second.Id, first.Id }, edition.Pages.Select(p => p.Id));
            var stored = await Service<ISharedNotesService>().ListOfNotePagesForNoteAsync(edition.CurrentCardOrNote.Id);
            Assert.Equal(new[] { second.Id, first.Id }, stored.OrderBy(p => p.SortOrder).Select(p => p.Id));
            Assert.Empty(app.Errors);
        }

        /// <summary>The note shared with a contact (made by the contact's invitation) shows in the contact's shared with me.</summary>
        [Fact]
        public async Task A_note_shared_with_a_contact_shows_in_the_contacts_shared_with_me()
        {
            await SignedInApp.CreateAccount(_server, "bella@example.org");
            var invitation = await SignedInApp.InvitationLink("bella@example.org", "Bea");
            using (var app = ScannedNote("sharer@example.org"))
            {
                // Off the app's UI loop, whose context awaits would wait for.
                Task.Run(() => SignedInApp.InvitationLink("sharer@example.org", "Sam")).GetAwaiter().GetResult();
                app.Device("link", invitation);
                app.CloseAllPopups();
                app.Back();
                NoteMenu(app, "StringSharedWithContact");
                var contacts = app.Popup<ContactListPopupViewModel>();
                app.Run(Assert.Single(contacts.Contacts).ItemTapCommand);
                app.Run(contacts.ShareCommand);
                Assert.Empty(app.Errors);
            }
            using var bea = new SignedInApp(_server, "bella@example.org", signIn: false);
            var login = bea.Vm<LoginViewModel>();
            login.Email.Value = "bella@example.org";
            login.Password.Value = SignedInApp.Password;
            bea.Run(login.LoginCommand);
            bea.CloseAllPopups();
            bea.Run(bea.Vm<MainViewModel>().FilterCommand);
            bea.Tap("Shared with me");
            // The folder lists its items once its sync has brought them.
            for (int i = 0; i < 25 && !(bea.Vm<SharedFolderViewModel>().Items?.Count > 0); i++)
            {
                Thread.Sleep(200);
                bea.Settle();
            }
            Assert.Single(bea.Vm<SharedFolderViewModel>().Items);
            Assert.Empty(bea.Errors);
        }

        /// <summary>A reminder set on the page shown at this minute (the picker's default): it fires at once.</summary>
        private static CardOrNoteDetailViewModel Remind(SignedInApp app)
        {
            var detail = OpenNote(app);
            app.Run(detail.SetReminderCommand);
            app.Run(app.Popup<ReminderPopupViewModel>().OkCommand);
            return detail;
        }

        /// <summary>The reminder's notification tapped opens its note.</summary>
        [Fact]
        public void A_reminders_notification_opens_its_note()
        {
            using var app = ScannedNote("s23-notify@example.com");
            var detail = Remind(app);
            app.TapNotification("You have a reminder");
            var opened = app.Vm<CardOrNoteDetailViewModel>();
            Assert.NotSame(detail, opened);
            Assert.Equal(detail.CurrentCardOrNote.Id, opened.CurrentCardOrNote.Id);
            Assert.Empty(app.Errors);
        }

        /// <summary>A page's reminder in the notification centre is titled as a note's and opens its note.</summary>
        [Fact]
        public void A_pages_reminder_in_the_notification_centre_opens_its_note()
        {
            using var app = ScannedNote("s23-centre@example.com");
            var note = Remind(app).CurrentCardOrNote.Id;
            app.Back();
            app.Back();
            app.Run(app.Vm<MainViewModel>().OpenNotificationsCommand);
            app.Tap("Reminders");
            Assert.Equal(S("NotificationCenterReminderTitleNote"), Assert.Single(app.Vm<NotificationCenterViewModel>().Items).DisplayTitle);
            app.Tap("tap NotificationItem");
            Assert.Equal(note, app.Vm<CardOrNoteDetailViewModel>().CurrentCardOrNote.Id);
            Assert.Empty(app.Errors);
        }

        /// <summary>The notification of a contact who opened one's link opens the contact's page.</summary>
        [Fact]
        public async Task A_contacts_notification_opens_the_contacts_page()
        {
            await SignedInApp.CreateAccount(_server, "s23-carl@example.com");
            using var app = new SignedInApp(_server, "s23-contact@example.com");
            // Off the app's UI loop, whose context awaits would wait for.
            var carl = Task.Run(async () => await SignedInApp.InvitationLink("s23-carl@example.com", "Carl", await SignedInApp.InvitationLink(app.Email, "Ann"))).GetAwaiter().GetResult();
            // The contacts page (its sync brings Carl), then the notification centre
            app.Device("link", carl);
            app.CloseAllPopups();
            app.Back();
            app.Run(app.Vm<MainViewModel>().OpenNotificationsCommand);
            app.Tap("Carl is now");
            Assert.Equal("Carl", app.Vm<ContactViewModel>().Name);
            Assert.Empty(app.Errors);
        }

        /// <summary>With no page ticked, Copy and Move are disabled and a tap leaves the page.</summary>
        [Fact]
        public void Copy_and_move_stay_disabled_with_no_page_ticked()
        {
            using var app = ScannedNote("s23-copy@example.com");
            app.Run(Edit(app, 2).AddFileCommand);
            Assert.Contains($"button [{S("SelectCardOrNoteFilesPageCopy")}] (disabled)", app.Print());
            Assert.Contains($"button [{S("SelectCardOrNoteFilesPageMove")}] (disabled)", app.Print());
            app.Tap($"button [{S("SelectCardOrNoteFilesPageCopy")}]");
            Assert.IsType<SelectCardOrNoteFilesViewModel>(app.Vm<object>());
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Empty(app.Errors);
        }
    }
}
