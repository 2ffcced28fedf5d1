using DryIoc;
using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using Meldaza.Tests.App;
using Meldaza.Tests.Server;
using Meldaza.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Meldaza.Tests.Folders
{
    /// <summary>
    /// The folder jobs as a signed-in user does them: from the main page's view model,
    /// through the option sheets and popups the app shows, the folder, trash, shared and special
    /// folder view models, down to main_shared's services and the local database.
    /// </summary>
    [Collection("server")]
    public class FolderJobsTests
    {
        private readonly StandIn _server;

        public FolderJobsTests(StandIn server) => _server = server;

        private static T Service<T>() => BlockingBase.GetContainerService().Resolve<T>();

        /// <summary>Runs a service call on the app's UI loop (as the app makes it) until it ends.</summary>
        private static T Wait<T>(SignedInApp app, Func<Task<T>> call)
        {
            Task<T> task = null;
            Device.BeginInvokeOnMainThread(() => task = call());
            do app.Settle(); while (task == null || !task.IsCompleted);
            return task.Result;
        }

        /// <summary>The option sheet on top: its buttons (options by their English text).</summary>
        private static List<Button> Options() =>
            ((StackLayout)((ContentPage)PopupNavigation.Instance.PopupStack.Last()).Content).Children.OfType<Button>().ToList();

        /// <summary>Taps the option of the sheet on top whose text starts with the one given.</summary>
        private static void Pick(SignedInApp app, string text) => app.Run(Options().First(b => b.Text.StartsWith(text)).Command);

        /// <summary>Names the folder in the folder popup on top (a colour picked by index) and saves.</summary>
        private static void Name(SignedInApp app, string title, int? colour = null)
        {
            var popup = app.Popup<AddFolderPopupViewModel>();
            popup.Title = title;
            if (colour != null)
                app.Run(popup.ColorTappedCommand, popup.Colors[colour.Value]);
            app.Run(popup.SaveCommand, title);
        }

        private static void AddRootFolder(SignedInApp app, string category, string title)
        {
            app.Run(app.Vm<MainViewModel>().AddFolderCommand);
            Pick(app, category);
            Name(app, title);
        }

        private static void OpenCategory(SignedInApp app, string category)
        {
            app.Run(app.Vm<MainViewModel>().FilterCommand);
            Pick(app, category);
        }

        /// <summary>
        /// Folders made on the main page are listed there; an empty name is refused, the category
        /// filter keeps one kind, a folder is renamed, a sub-folder made, recoloured, moved to
        /// another folder and deleted.
        /// </summary>
        [Fact]
        public void Folders_are_created_renamed_recoloured_moved_and_deleted()
        {
            using var app = new SignedInApp(_server, "fay@example.org");
            var main = app.Vm<MainViewModel>();
            Assert.Empty(main.Items);

            app.Run(main.AddFolderCommand);
            Pick(app, "Lines and Boxes");
            Assert.False(app.Popup<AddFolderPopupViewModel>().IsSaveEnabled);
            Name(app, "Biology");
            AddRootFolder(app, "Flash Cards", "Languages");
            AddRootFolder(app, "Flash Cards", "Spanish");
            Assert.Equal(new[] { "Biology", "Languages", "Spanish" }, main.Items.Select(i => i.Title).OrderBy(t => t));

            OpenCategory(app, "Flash Cards");
            Assert.Equal(new[] { "Languages", "Spanish" }, main.Items.Select(i => i.Title).OrderBy(t => t));
            OpenCategory(app, "All files");
            Assert.Equal(3, main.Items.Count);

            app.Run(main.Items.Single(i => i.Title == "Biology").ItemDotsTappedCommand);
            Pick(app, "Rename Folder");
            Name(app, "Botany");
            Assert.Contains(main.Items, i => i.Title == "Botany");
            Assert.Contains(Wait(app, () => Service<ISharedMainPageService>().ListOfAllHomeItems()), i => i.Title == "Botany");

            app.Run(main.Items.Single(i => i.Title == "Languages").ItemTappedCommand);
            var languages = app.Vm<FlashcardFolderDetailViewModel>();
            app.Run(languages.AddFolderCommand);
            Name(app, "Verbs");
            var verbs = languages.Items.Single(i => i.Title == "Verbs");

            app.Run(verbs.ItemDotsTappedCommand);
            Pick(app, "Rename Folder");
            var colour = app.Popup<AddFolderPopupViewModel>().Colors[3].ColorValue;
            Name(app, "Verbs", 3);
            Assert.Equal(colour, verbs.ColorValue);

            app.Run(verbs.ItemDotsTappedCommand);
            Pick(app, "Flashcard moved to the subfolder");
            var move = app.Popup<MoveItemPopupViewModel>();
            app.Run(move.Items.Single(i => i.Title == "Spanish").ItemTappedCommand);
            app.Run(move.MoveHereCommand);
            Assert.DoesNotContain(languages.Items, i => i.Title == "Verbs");

            app.Back();
            app.Run(main.Items.Single(i => i.Title == "Spanish").ItemTappedCommand);
            var spanish = app.Vm<FlashcardFolderDetailViewModel>();
            var moved = spanish.Items.Single(i => i.Title == "Verbs");
            Assert.Equal(colour, moved.ColorValue);

            app.Run(moved.ItemDotsTappedCommand);
            Pick(app, "Delete");
            app.Answer(true);
            Assert.DoesNotContain(spanish.Items, i => i.Title == "Verbs");
            Assert.DoesNotContain(Wait(app, () => Service<ISharedMainPageService>().ListOfHomeItemsInFolder(spanish.CurrentFolder.GetDto())), i => i.Title == "Verbs");
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// A note deleted in its folder is in the trash (the main page's filter), restored
        /// from there to its folder, deleted again and deleted for good.
        /// </summary>
        [Fact]
        public void A_deleted_note_is_restored_from_the_trash_then_deleted_for_good()
        {
            using var app = new SignedInApp(_server, "tom@example.org");
            app.ScanNote("Mitosis");
            var main = app.Vm<MainViewModel>();
            var folder = main.Items.Single(i => i.Count == 1);

            void DeleteNote()
            {
                app.Run(folder.ItemTappedCommand);
                var notes = app.Vm<CardOrNoteFolderDetailViewModel>();
                app.Run(notes.Items.Single().ItemDotsTappedCommand);
                Pick(app, "Delete");
                app.Answer(true);
                Assert.Empty(notes.Items);
                app.CloseAllPopups();
                app.Back();
            }

            void FromTrash(string option)
            {
                OpenCategory(app, "Category deleted");
                var trash = app.Vm<TrashViewModel>();
                app.Run(trash.Items.Single().ItemDotsTappedCommand);
                Pick(app, option);
                app.Answer(true);
                Assert.Empty(trash.Items);
                app.CloseAllPopups();
            }

            DeleteNote();
            FromTrash("Restore file");
            app.Back();
            Assert.Single(Wait(app, () => Service<ISharedMainPageService>().ListOfHomeItemsInFolder(folder.GetDto())));

            DeleteNote();
            FromTrash("Delete file");
            Assert.Empty(Wait(app, () => Service<ISharedMainPageService>().ListOfDeletedHomeItems()));
            Assert.Empty(Wait(app, () => Service<ISharedMainPageService>().ListOfHomeItemsInFolder(folder.GetDto())));
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// A note scanned with the notes' classification off is in unfiled, opens from
        /// there and is given a reminder; with reminder then lists it and opens it; recent lists it.
        /// </summary>
        [Fact]
        public void Unfiled_with_reminder_and_recent_list_and_open_the_scanned_note()
        {
            using var app = new SignedInApp(_server, "ida@example.org");
            // The preferences page writes the setting so (a blocking write).
            Task.Run(() => Service<ISharedUserProfileService>().NotesClassificationEnabled = false).Wait();
            app.ScanNote("Osmosis");
            var note = Wait(app, () => Service<ISharedMainPageService>().ListOfUnfilledHomeItems()).Single();

            OpenCategory(app, "Unfiled");
            app.Run(app.Vm<UnfiledFolderViewModel>().Items.Single().ItemTappedCommand);
            var detail = app.Vm<CardOrNoteDetailViewModel>();
            Assert.Equal(note.HomeItemId, detail.CurrentCardOrNote.Id);
            app.Run(detail.SetReminderCommand);
            var picker = app.Popup<ReminderPopupViewModel>();
            picker.SelectedDate[0] = new Meldaza.Models.PickerDisplayDate("tomorrow", DateTime.Today.AddDays(1));
            app.Run(picker.OkCommand);
            app.CloseAllPopups();
            app.Back();
            app.Back();

            OpenCategory(app, "With Reminders");
            app.Run(app.Vm<WithReminderFolderViewModel>().Items.Single().ItemTappedCommand);
            Assert.Equal(note.HomeItemId, app.Vm<CardOrNoteDetailViewModel>().CurrentCardOrNote.Id);
            app.Back();
            app.Back();

            OpenCategory(app, "Recent");
            Assert.Equal(note.HomeItemId, app.Vm<RecentFolderViewModel>().Items.Single().HomeItemId);
            Assert.Empty(app.Errors);
        }

        /// <summary>
        /// A note in unfiled is deleted from its options there: it goes to the trash and
        /// leaves the list.
        /// </summary>
        [Fact]
        public void An_unfiled_note_is_deleted_from_unfiled()
        {
            using var app = new SignedInApp(_server, "s25-unfiled@example.com");
            Task.Run(() => Service<ISharedUserProfileService>().NotesClassificationEnabled = false).Wait();
            app.ScanNote("Osmosis");
            OpenCategory(app, "Unfiled");
            var unfiled = app.Vm<UnfiledFolderViewModel>();
            var note = unfiled.Items.Single();
            app.Run(note.ItemDotsTappedCommand);
            Pick(app, "Delete");
            app.Answer(true);
            Assert.Empty(unfiled.Items);
            Assert.Empty(Wait(app, () => Service<ISharedMainPageService>().ListOfUnfilledHomeItems()));
            Assert.Contains(Wait(app, () => Service<ISharedMainPageService>().ListOfDeletedHomeItems()), i => i.HomeItemId == note.HomeItemId);
        }

        /// <summary>
        /// A contact (added by opening their invitation link) shares a scanned note with
        /// this user, whose shared with me lists it after its sync; it opens on its page and is
        /// deleted from its options.
        /// </summary>
        [Fact]
        public async Task A_note_shared_by_a_contact_is_opened_then_deleted_from_shared_with_me()
        {
            // Both have chosen their pseudonym (the contacts page asks for it first).
            await SignedInApp.CreateAccount(_server, "liv@example.org");
            var invitation = await SignedInApp.InvitationLink("liv@example.org", "Liv");
            await SignedInApp.CreateAccount(_server, "max@example.org");
            await SignedInApp.InvitationLink("max@example.org", "Max");
            using (var sender = new SignedInApp(_server, "max@example.org", create: false))
            {
                sender.Device("link", invitation);
                sender.CloseAllPopups();
                sender.Back();
                sender.ScanNote("Mitosis");
                sender.Run(sender.Vm<MainViewModel>().Items.Single().ItemTappedCommand);
                sender.Run(sender.Vm<CardOrNoteFolderDetailViewModel>().Items.Single().ItemDotsTappedCommand);
                Pick(sender, "SHARED WITH CONTACT");
                var contacts = sender.Popup<ContactListPopupViewModel>();
                contacts.Contacts.Single(c => c.Name == "Liv").IsSelected = true;
                sender.Run(contacts.ShareCommand);
                Assert.Empty(sender.Errors);
            }

            using var app = new SignedInApp(_server, "liv@example.org", create: false);
            OpenCategory(app, "Shared with me");
            var shared = app.Vm<SharedFolderViewModel>();
            var item = shared.Items.Single();
            app.Run(item.ItemTappedCommand);
            Assert.Single(app.Vm<SharedCardOrNoteDetailViewModel>().Pages);
            app.Back();

            app.Run(item.ItemDotsTappedCommand);
            Pick(app, "Delete");
            app.Answer(true);
            Assert.Empty(shared.Items);
            Assert.Empty(Wait(app, () => Service<ISharedMainPageService>().ListOfHomeItemInSharedWithMe()));
            Assert.Empty(app.Errors);
        }
    }
}
