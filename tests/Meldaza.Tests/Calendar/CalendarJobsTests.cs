using DryIoc;
using main_shared.Domain.Services;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Models;
using Meldaza.Tests.App;
using Meldaza.Tests.Server;
using Meldaza.ViewModels;
using Rg.Plugins.Popup.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Services;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;

namespace Meldaza.Tests.Calendar
{
    /// <summary>
    /// The calendar jobs as a signed-in user does them: the calendar tab of the main page, its day
    /// view and event form, and the diary pages, down to the local store and the reminders set.
    /// </summary>
    [Collection("server")]
    public class CalendarJobsTests
    {
        private static readonly string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC";
        private readonly StandIn _server;

        public CalendarJobsTests(StandIn server) => _server = server;

        private static T Service<T>() => BlockingBase.GetContainerService().Resolve<T>();

        /// <summary>The day view of the day, from the calendar tab.</summary>
        private static CalendarSchedulerViewModel OpenDay(SignedInApp app, DateTime day)
        {
            app.Run(app.Vm<MainViewModel>().CalendarCommand);
            app.Vm<MainViewModel>().SelectedDate = day;
            app.Settle();
            return app.Vm<CalendarSchedulerViewModel>();
        }

        /// <summary>What a screen or the store shows once the work a command started has ended (the UI settles before it does).</summary>
        private static T Eventually<T>(SignedInApp app, Func<T> read, Func<T, bool> done)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            var value = read();
            while (!done(value) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(100);
                app.Settle();
                value = read();
            }
            return value;
        }

        /// <summary>Taps the button of the popup on top.</summary>
        private static void TapPopupButton(SignedInApp app, string text)
        {
            var page = PopupNavigation.Instance.PopupStack.Last();
            var button = ((IElementController)page).LogicalChildren.SelectMany(Descendants).OfType<Button>().First(b => b.Text == text);
            app.Run(button.Command, button.CommandParameter);
        }

        private static IEnumerable<Element> Descendants(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Descendants));

        /// <summary>An agenda of scanned diary pages, in the store and the documents as a scan leaves them once synced.</summary>
        private static string Diary(params DateTime[] days)
        {
            var agendaId = Guid.NewGuid().ToString();
            Service<IAgendaService>().AddAsync(new Agenda { Id = agendaId, Title = "Planner - 2026", SubTitle = "Planner - 2026", Millesim = 2026, PaperId = 5, PagesCount = days.Length }).GetAwaiter().GetResult();
            foreach (var day in days)
            {
                var id = Guid.NewGuid().ToString();
                Service<ICalendarPageService>().AddAsync(new CalendarPage { Id = id, CalendarId = agendaId, BlobImageId = id, PaperId = 5, PageId = day.Day, PageMonth = day.Month,
                    StartDateRange = day, EndDateRange = day, CreationDate = DateTimeOffset.UtcNow }).GetAwaiter().GetResult();
                File.WriteAllBytes(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), id + ".jpg"), Convert.FromBase64String(Png));
                Service<IFileSyncOperationService>().AddAsync(id, CloudOperationType.Uploaded, BlobImageType.Thumbnail).GetAwaiter().GetResult();
            }
            return agendaId;
        }

        /// <summary>
        /// An event is made on an empty slot of a day to come (refused without a title), recurrent,
        /// coloured, reminding 10 minutes before; it is edited (the recurrence end read back) and
        /// deleted, its reminder with it.
        /// </summary>
        [Fact]
        public void An_event_is_created_edited_and_deleted_with_its_reminder()
        {
            using var app = new SignedInApp(_server, "dentist@example.org");
            var day = DateTime.Today.AddDays(2);
            var scheduler = OpenDay(app, day);
            app.Run(scheduler.CellTappedCommand, new CellTappedEventArgs(null, day.AddHours(10)));
            var form = app.Vm<CalendarEventViewModel>();
            Assert.False(form.IsSaveEnabled);
            form.EventTitle = "Dentist";
            form.IsRecurrent = true;
            Assert.Equal(day.AddHours(10).AddDays(14), form.RecurrenceEndDate.Value.DateTime);
            app.Run(form.ColorTappedCommand, form.Colors[3]);
            Assert.True(form.IsSaveEnabled);
            // Reminders are on (the device settings are read again at the next start)
            Service<ISharedUserProfileService>().ReminderPopupEnabled = true;
            app.Run(form.SaveCommand);

            Assert.Same(scheduler, app.Vm<CalendarSchedulerViewModel>());
            var appointment = Assert.Single(Eventually(app, () => scheduler.Events, e => e.Count == 1 && e[0].Id != null));
            var events = Service<ISharedCalendarEventService>();
            var saved = events.GetCalendarEvent(appointment.Id, CalendarType.NoteEvent).GetAwaiter().GetResult();
            Assert.Equal(("Dentist", form.Colors[3].ColorValue, true), (saved.Title, saved.ColorValue, saved.IsRecurrentEvent));
            Assert.Equal(day.AddDays(14), saved.EndDate.LocalDateTime.Date);
            var reminder = Eventually(app, () => Service<ILocalNotificationService>().FindByAlertId(saved.Id), r => r != null);
            Assert.Equal(day.AddHours(10).AddMinutes(-10), reminder.AlarmDate.LocalDateTime);

            app.Run(scheduler.CellTappedCommand, new CellTappedEventArgs(appointment, appointment.StartTime));
            form = app.Vm<CalendarEventViewModel>();
            Assert.True(form.IsEdition);
            Assert.Equal(day.AddDays(14), form.RecurrenceEndDate.Value.Date);
            form.EventTitle = "Dentist visit";
            app.Run(form.SaveCommand);
            app.Answer(true);
            Assert.Equal("Dentist visit", Eventually(app, () => events.GetCalendarEvent(saved.Id, CalendarType.NoteEvent).GetAwaiter().GetResult().Title, t => t == "Dentist visit"));

            app.Run(scheduler.CellTappedCommand, new CellTappedEventArgs(appointment, appointment.StartTime));
            app.Run(app.Vm<CalendarEventViewModel>().DeleteCommand);
            app.Answer(true);
            Assert.Null(Eventually(app, () => events.GetCalendarEvent(saved.Id, CalendarType.NoteEvent).GetAwaiter().GetResult(), e => e == null));
            Assert.Empty(Eventually(app, () => scheduler.Events, e => e.Count == 0));
            Assert.Null(Eventually(app, () => Service<ILocalNotificationService>().FindByAlertId(saved.Id), r => r == null));
        }

        /// <summary>
        /// A recurrent event is an event of each day from its start to its recurrence end (the
        /// month's days marked, each day's view showing it), not of the day after.
        /// </summary>
        [Fact]
        public void A_recurrent_event_shows_on_each_day_until_its_recurrence_ends()
        {
            using var app = new SignedInApp(_server, "standup@example.org");
            var first = DateTime.Today;
            var day = new DateTime(first.Year, first.Month, 1).AddMonths(1).AddDays(2);
            var scheduler = OpenDay(app, day);
            app.Run(scheduler.CellTappedCommand, new CellTappedEventArgs(null, day.AddHours(10)));
            var form = app.Vm<CalendarEventViewModel>();
            form.EventTitle = "Standup";
            form.IsRecurrent = true;
            form.RecurrenceEndDate = day.AddDays(2);
            app.Run(form.SaveCommand);
            var id = Eventually(app, () => scheduler.Events, e => e.Count == 1 && e[0].Id != null)[0].Id;
            app.Back();

            var days = Eventually(app, () => app.Vm<MainViewModel>().CalendarData.Events.Where(e => e.Id == id).Select(e => e.StartDate.Date).ToList(), d => d.Count >= 3);
            Assert.Equal(new[] { day, day.AddDays(1), day.AddDays(2) }, days.OrderBy(d => d));
            scheduler = OpenDay(app, day.AddDays(2));
            Assert.Equal("Standup", Assert.Single(Eventually(app, () => scheduler.Events, e => e.Count == 1)).Subject);
            app.Back();
            scheduler = OpenDay(app, day.AddDays(3));
            Assert.Empty(scheduler.Events);
        }

        /// <summary>
        /// An event already past opens the past event's page (a coming one, the form); the device
        /// calendar's events are on the day view once the calendar is
        /// picked in the preferences; the agenda picked is the active one.
        /// </summary>
        [Fact]
        public void A_past_event_opens_its_page_the_device_calendar_shows_and_the_agenda_switches()
        {
            using var app = new SignedInApp(_server, "lecture@example.org");
            Diary(DateTime.Today);
            var day = DateTime.Today.AddDays(-1);
            var scheduler = OpenDay(app, day);
            app.Run(scheduler.CellTappedCommand, new CellTappedEventArgs(null, day.AddHours(9)));
            app.Vm<CalendarEventViewModel>().EventTitle = "Lecture";
            app.Run(app.Vm<CalendarEventViewModel>().SaveCommand);

            var lecture = Assert.Single(Eventually(app, () => scheduler.Events, e => e.Count == 1 && e[0].Id != null));
            app.Run(scheduler.CellTappedCommand, new CellTappedEventArgs(lecture, lecture.StartTime));
            var past = app.Vm<CalendarPastEventViewModel>();
            Assert.Equal("Lecture", past.EventTitle);
            Assert.True(past.AttachmentsEmpty);
            app.Back();
            app.Back();

            File.WriteAllText(Path.Combine(app.Home, "device", "device-calendar.json"),
                "{\"Calendars\":[{\"Title\":\"Work\",\"MobileCalendarId\":\"work-1\"}],\"Events\":[{\"Title\":\"Team meeting\",\"StartDate\":\"" +
                DateTime.Today.AddDays(1).AddHours(9).ToString("s") + "\",\"EndDate\":\"" + DateTime.Today.AddDays(1).AddHours(10).ToString("s") + "\",\"MobileEventId\":\"ev-1\",\"MobileCalendarId\":\"work-1\"}]}");
            app.Run(app.Vm<MainViewModel>().UserProfileCommand);
            app.Run(app.Vm<ProfileViewModel>().PreferencesCommand);
            app.Vm<AccountPreferencesViewModel>().SyncCalendar = true;
            app.Run(app.Vm<AccountPreferencesViewModel>().SelectCalendarCommand);
            app.Run(app.Popup<SelectCalendarPopupViewModel>().SelectCalendarCommand, app.Popup<SelectCalendarPopupViewModel>().Calendars.First(c => c.Title == "Work"));
            app.Back();
            app.Back();
            scheduler = OpenDay(app, DateTime.Today.AddDays(1));
            var meeting = Assert.Single(Eventually(app, () => scheduler.Events, e => e.Count == 1));
            Assert.Equal((CalendarType.EventExternal, "Team meeting"), (meeting.Type, meeting.Subject));
            app.Back();

            app.Run(app.Vm<MainViewModel>().SwitchAgendaCommand);
            var agendas = app.Vm<AvailableCalendarsViewModel>();
            app.Run(agendas.AgendaTappedCommand, agendas.Items.Single(a => a.Title == "Planner - 2026"));
            Assert.Equal("Planner - 2026", app.Vm<MainViewModel>().CalendarData.ActiveAgenda.Title);
            Assert.True(Service<ISharedCalendarPagesService>().GetActiveAgenda().GetAwaiter().GetResult().IsCurrent);
        }

        /// <summary>
        /// The agenda picked gives the month the dots of its own diary pages, not those of
        /// the agenda left.
        /// </summary>
        [Fact]
        public void The_month_shows_the_dots_of_the_agenda_picked()
        {
            using var app = new SignedInApp(_server, "s25-agenda@example.com");
            var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            var first = Diary(month.AddDays(9));
            var second = Diary(month.AddDays(19));
            app.Run(app.Vm<MainViewModel>().CalendarCommand);
            foreach (var (agenda, day) in new[] { (first, month.AddDays(9)), (second, month.AddDays(19)) })
            {
                app.Run(app.Vm<MainViewModel>().SwitchAgendaCommand);
                var agendas = app.Vm<AvailableCalendarsViewModel>();
                app.Run(agendas.AgendaTappedCommand, agendas.Items.Single(a => a.Id == agenda));
                var data = app.Vm<MainViewModel>().CalendarData;
                Assert.Equal(agenda, data.ActiveAgenda.Id);
                Assert.Equal(new[] { day }, data.EventsOnePerDay.Select(e => e.StartTime.Date));
            }
        }

        /// <summary>
        /// "Link an element" on the event form: the Notes filter lists the notes folder,
        /// a tap opens it, a tap on its note selects it, and the note is attached to the event saved.
        /// </summary>
        [Fact]
        public void A_note_is_picked_inside_its_folder_and_attached_to_the_event()
        {
            using var app = new SignedInApp(_server, "s25-attach@example.com");
            app.ScanNote("Osmosis");
            var day = DateTime.Today.AddDays(2);
            var scheduler = OpenDay(app, day);
            app.Run(scheduler.CellTappedCommand, new CellTappedEventArgs(null, day.AddHours(10)));
            var form = app.Vm<CalendarEventViewModel>();
            form.EventTitle = "Lab";
            app.Run(form.AttachmentsCommand);
            var popup = app.Popup<AddAttachmentsPopupViewModel>();
            app.Run(popup.FilterCommand);
            app.Tap("Lines and Boxes");
            Assert.Equal(HomeItemType.NoteFolder, Assert.Single(popup.Items).HomeTypeDef);
            app.Run(popup.Items.Single().ItemTappedCommand);
            var note = Assert.Single(popup.Items);
            Assert.Equal(HomeItemType.Note, note.HomeTypeDef);
            app.Run(note.ItemTappedCommand);
            app.Run(popup.AddCommand);
            Assert.Equal(note.HomeItemId, Assert.Single(form.Attachments).HomeItemId);

            app.Run(form.SaveCommand);
            var saved = Eventually(app, () => scheduler.Events, e => e.Count == 1 && e[0].Id != null)[0];
            var attached = Service<ISharedCalendarEventService>().ListOfHomeItemsForAnEvent(saved.Id, CalendarType.NoteEvent).GetAwaiter().GetResult();
            Assert.Equal(note.HomeItemId, Assert.Single(attached).HomeItemId);
        }

        /// <summary>
        /// The diary's pages of a month, from the agendas: a reminder is set on one (its local
        /// notification armed), its image (once synced) is shared as a PNG, and it is deleted, the
        /// other page left.
        /// </summary>
        [Fact]
        public void Diary_pages_are_browsed_by_month_reminded_and_deleted()
        {
            using var app = new SignedInApp(_server, "diary@example.org");
            Diary(new DateTime(2026, 12, 10), new DateTime(2026, 12, 14));
            // The main page lists them when it is back on screen
            app.Run(app.Vm<MainViewModel>().UserProfileCommand);
            app.Back();
            var diary = app.Vm<MainViewModel>().Items.First(i => i.HomeTypeDef == HomeItemType.DairyPagesRootFolder);
            app.Run(diary.ItemTappedCommand, diary);
            var agenda = Assert.Single(app.Vm<AgendasViewModel>().Items);
            app.Run(agenda.ItemTappedCommand, agenda);
            var month = Assert.Single(app.Vm<DairyFolderViewModel>().Items);
            Assert.Equal(2, month.Count);
            app.Run(month.ItemTappedCommand, month);
            var pages = app.Vm<DairyDetailViewModel>();
            Assert.Equal(new[] { 10, 14 }, pages.Items.Select(p => p.StartDateRange.Day).OrderBy(d => d));
            pages.CurrentItem = pages.Items.First(p => p.StartDateRange.Day == 14);

            var at = DateTime.Today.AddDays(1).AddHours(8);
            app.Run(pages.ThreeDotsCommand);
            TapPopupButton(app, "Set reminder");
            app.Popup<ReminderPopupViewModel>().SelectedDate = new System.Collections.ObjectModel.ObservableCollection<object> { new PickerDisplayDate("", at.Date), "08", "00" };
            app.Run(app.Popup<ReminderPopupViewModel>().OkCommand);
            app.Answer(true);
            var reminders = Service<ISharedReminderService>();
            Assert.Equal(at, Eventually(app, () => reminders.GetCalendarPageReminder(pages.CurrentItem.Id).GetAwaiter().GetResult(), r => r != null).Value.LocalDateTime);

            app.Run(pages.ThreeDotsCommand);
            TapPopupButton(app, "Share");
            TapPopupButton(app, "PNG");
            var shared = Assert.Single(Directory.GetFiles(Path.Combine(app.Home, "Documents", "shared"), "*.png"));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shared).Take(4));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), Path.GetFileName(shared))));

            var deleted = pages.CurrentItem;
            app.Run(pages.ThreeDotsCommand);
            TapPopupButton(app, "Delete");
            app.Answer(true);
            Assert.Equal(10, Assert.Single(pages.Items).StartDateRange.Day);
            Assert.DoesNotContain(Service<ISharedCalendarPagesService>().GetCalendarPagesForMonth(deleted.CalendarId, 12).GetAwaiter().GetResult(), p => p.Id == deleted.Id);

            // The other page's reminder, deleted from the calendar's day: the page stays.
            var left = pages.Items[0];
            reminders.SetCalendarPageReminder(left.Id, at).GetAwaiter().GetResult();
            app.Back();
            app.Back();
            app.Back();
            var scheduler = OpenDay(app, at.Date);
            var appointment = Eventually(app, () => scheduler.Events, e => e.Any(a => a.ReminderItem?.HomeItemId == left.Id)).First(a => a.ReminderItem?.HomeItemId == left.Id);
            app.Run(appointment.OptionsCommand);
            TapPopupButton(app, "delete reminder");
            app.Answer(true);
            Assert.Null(Eventually(app, () => reminders.GetCalendarPageReminder(left.Id).GetAwaiter().GetResult(), r => r == null));
            Assert.Contains(Service<ISharedCalendarPagesService>().GetCalendarPagesForMonth(left.CalendarId, 12).GetAwaiter().GetResult(), p => p.Id == left.Id);
        }
    }
}
