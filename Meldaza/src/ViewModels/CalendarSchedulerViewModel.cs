/*
 * Drives the day view of the calendar. For SelectedDate it loads month data into the shared
 * CalendarDataManagment, turns that day's events into schedule appointments with overlap levels,
 * and picks the diary page covering the day. Setting SelectedDate starts the load, so
 * OnInitializeAsync must fill _userPhoto and CalendarData before it assigns the date. Cell taps
 * route to the past-event page, the event form or a new-event form, and OnNavigatedToAsync reloads
 * or updates in place when returning from pages, after an agenda switch, or after a rename. The
 * deletion and calendar-change watchers rebuild the same Events list without navigating.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.Services;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Events;
using Prism.Navigation;
using Syncfusion.SfSchedule.XForms;
using sync_shared.Services.OpenAPI.v1;
using Prism;

namespace Meldaza.ViewModels
{
    public class CalendarSchedulerViewModel : ViewModelBase
    {
        /// <summary>
        /// These string values equal the names of the CalendarData and SelectedDate properties, so
        /// they serve both as navigation keys and as the property names given to SetProperty and
        /// RaisePropertyChanged.
        /// </summary>
        public const string CalendarDataParamenter = "CalendarData";
        public const string SelectedDateParamenter = "SelectedDate";

        public  const string AgendaRenamed = "AgendaRenamed";

        /// <summary>
        /// CalendarPastEventViewModel adds this same key when it is left, asking this view to
        /// reload its events.
        /// </summary>
        public const string RefreshCalendarEventsReturnParameter = "RefreshCalendar";

        private string _userPhoto;

        /// <summary>
        /// The day the view was opened on; the deletion watcher rebuilds Events with it.
        /// </summary>
        private DateTime _actualDate;
        private DateTime _moveToDate;
        private DateTime _selectedDate;
        private CalendarDataManagment _calendarData;
        private ObservableCollection<ExtendedScheduleAppointment> _events;

        public CalendarSchedulerViewModel(INavigationService navigationService, IEventAggregator eventAggregator) : base(navigationService, eventAggregator)
        {
            OpenDiaryPageCommand = new XCommand(OnOpenDiaryPageCommand);
            CellTappedCommand = new XCommand<CellTappedEventArgs>(OnCellTappedCommand);
            SwitchAgendaCommand = new XCommand(OnSwitchAgendaCommand);

            ItemContextActionHelper = new CalendarEventContextActionHelper(PopupNavigationService, new ReminderActionMenu(NavigationService, PopupNavigationService));

            Watch(ModelChangeType.Deleted, OnElementDeletedWatcher);

            WatchCalendarChanged(OnCalendarChangedWatcher);
        }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                // Everything below runs only when the date actually changes.
                if (SetProperty(ref _selectedDate, value, SelectedDateParamenter))
                {
                    AnalyticService.TrackCalendarDayViewOpen();

                    Title = SelectedDate.ToString("dddd, dd MMMM yyyy", LanguageHelper.CurrentCulture);

                    // The load is started without being awaited here. CurrentDiaryPage is raised
                    // at once from the data already held, and again from the callback passed to
                    // DoAwait for the loaded data.
                    ExecuteBlocking(LoadCalendar, value).DoAwait(null, null, () =>
                    {
                        RaisePropertyChanged(nameof(CurrentDiaryPage));
                    });

                    RaisePropertyChanged(nameof(CurrentDiaryPage));
                }
            }
        }

        private void OnCalendarChangedWatcher(bool refreshEvents, bool refreshDialy)
        {
            // Reloads the current day with the requested parts without moving the view, since
            // moveToDate keeps its false default.
            RefreshCalendar(SelectedDate, refreshEvents, refreshDialy).DoAwait();
        }

        private void OnElementDeletedWatcher(string id, ModelChangedDescriptor descriptor)
        {
            // CalendarData.ElementDeleted decides whether the id belonged to loaded calendar data.
            // Only then are the diary page and the day's appointments rebuilt, leaving MoveToDate
            // unchanged.
            if (id != null && CalendarData != null && CalendarData.ElementDeleted(id))
            {
                RaisePropertyChanged(nameof(CurrentDiaryPage));

                UpdateEvents(ActualDate, false);
            }
        }

        public CalendarPageDTO CurrentDiaryPage
        {
            get
            {
                if(CalendarData == null)
                {
                    return null;
                }

                // Picks the first diary page that starts on the selected day or whose inclusive
                // start-to-end range contains it; a page spanning days 3 to 9 matches when day 5
                // is selected. The equality test also catches a page whose end precedes its start.
                return CalendarData.DairyPages.Where(x => x.StartDateRange.Date == SelectedDate.Date ||
                                                        (x.StartDateRange.Date <= SelectedDate.Date && SelectedDate.Date <= x.EndDateRange.Date))?.FirstOrDefault();
            }
        }

        public DateTime ActualDate
        {
            get => _actualDate;
            set => SetProperty(ref _actualDate, value);
        }

        public DateTime MoveToDate
        {
            get => _moveToDate;
            set => SetProperty(ref _moveToDate, value);
        }

        public CalendarDataManagment CalendarData
        {
            get => _calendarData;
            set => SetProperty(ref _calendarData, value, CalendarDataParamenter);
        }

        public ObservableCollection<ExtendedScheduleAppointment> Events
        {
            get => _events;
            set => SetProperty(ref _events, value);
        }

        public ICommand OpenDiaryPageCommand { get; }

        public ICommand CellTappedCommand { get; }

        public ICommand SwitchAgendaCommand { get; }

        private CalendarEventContextActionHelper ItemContextActionHelper { get; }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            // This is awaited first because ConvertToSchedule copies _userPhoto into every
            // appointment built during the load that assigning SelectedDate starts.
            _userPhoto = await ImageService.GetUserPictureImagePath();

            CalendarData = parameters.GetValue<CalendarDataManagment>(CalendarDataParamenter);

            // CalendarData is already set when this assignment starts LoadCalendar through the
            // SelectedDate setter; ActualDate gets the same date first.
            SelectedDate = ActualDate = parameters.GetValue<DateTime>(SelectedDateParamenter);

            // Any change in the reminders category is turned into a calendar-updated notification.
            WatchCategory(CategoryType.Reminders, (_) => ModelChangeNotifier.NotifyCalendarUpdated());
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // The agenda switch is saved to the service first; only on success does the view
                // reload events and diary and move to the day's first event.
                if (parameters.ContainsKey("Agenda"))
                {
                    var agenda = parameters.GetValue<AgendaDTO>("Agenda");

                    await ExecuteBlocking(async () =>
                    {
                        bool success = await CalendarPageService.SetActiveAgenda(agenda.Id);

                        if (success)
                        {
                            // ActiveAgenda is the agenda the user picked before the events and
                            // its diary are reloaded and the view moves to them.
                            CalendarData.ActiveAgenda = agenda;

                            await RefreshCalendar(SelectedDate, true, true, true);
                        }
                        else
                        {
                            await DialogServices.ShowErrorToast(AppResources.MainPageFailedSwitchingAgenda);
                        }
                    });
                }

                // The event form asks for it as ShouldSync once an event is saved or deleted
                if (parameters.GetValue<bool>(RefreshCalendarEventsReturnParameter) || parameters.GetValue<bool>("ShouldSync"))
                {
                    // Reloads only the events for the current day, keeping the diary page and the
                    // view position.
                    await ExecuteBlocking(RefreshCalendar, SelectedDate, true, false, false);
                }

                if (parameters.ContainsKey(AgendaRenamed))
                {
                    // The title is changed inside the existing object, which SetProperty would not
                    // report, so the CalendarData change is raised by hand.
                    CalendarData.ActiveAgenda.Title = parameters.GetValue<string>(AgendaRenamed);

                    RaisePropertyChanged(CalendarDataParamenter);
                }
            }
        }

        private async Task OnOpenDiaryPageCommand()
        {
            // CurrentDiaryPage can be null when no page covers the day; it is passed on as is.
            var parameters = new NavigationParameters
            {
                {"DiaryPage", CurrentDiaryPage}
            };

            await NavigationService.NavigateAsync("DairyDetailViewModel", parameters);
        }

        private async Task OnSwitchAgendaCommand()
        {
            await NavigationService.NavigateAsync("AvailableCalendarsViewModel", null, useModalNavigation: true);
        }

        private Task OnContextOptionsCommand(ExtendedScheduleAppointment appointment)
        {
            return ItemContextActionHelper.DisplayItemOptions(appointment, "\uE936");
        }

        /// <summary>
        /// Maps the appointment type to the analytics label; None and any value not listed send
        /// null.
        /// </summary>
        private void SendAnalytics(CalendarType calendarType)
        {
            string calendarTypeString = null;

            switch (calendarType)
            {
                case CalendarType.None:
                    calendarTypeString = null;
                    break;

                case CalendarType.Agenda:
                    calendarTypeString = "agenda";
                    break;

                case CalendarType.External:
                    calendarTypeString = "exterieur";
                    break;

                case CalendarType.Digital:
                    calendarTypeString = "digital";
                    break;
            }

            AnalyticService.TrackCalendarEventViewOpen(calendarTypeString);
        }

        private async Task OnCellTappedCommand(CellTappedEventArgs args)
        {
            if (args.Appointment != null)
            {
                // A tapped appointment that is not an ExtendedScheduleAppointment, or whose type
                // is None, opens nothing.
                if (args.Appointment is ExtendedScheduleAppointment appointment)
                {
                    if (appointment.Type != CalendarType.None)
                    {
                        SendAnalytics(appointment.Type);

                        var parameters = new NavigationParameters();
                        
                        // The test uses the tapped cell's time, not the appointment's start. A
                        // digital event tapped in a cell before now opens the past-event page with
                        // only its id; every other case opens the event form with its id, its type
                        // and the day's list.
                        if (appointment.Type == CalendarType.Digital && args.Datetime < DateTime.Now)
                        {
                            parameters.Add(CalendarPastEventViewModel.IdEventParameter, appointment.Id);

                            await NavigationService.NavigateAsync("CalendarPastEventViewModel", parameters);
                        }
                        else
                        {
                            parameters.Add("EventId", appointment.Id);
                            parameters.Add("EventType", appointment.Type);
                            parameters.Add("EventsList", _events);

                            await NavigationService.NavigateAsync("CalendarEventViewModel", parameters);
                        }
                    }
                }
            }
            else if (args.Appointment == null)
            {
                // An empty cell opens a new-event form modally inside a navigation page, starting
                // at the tapped cell time and given no event id.
                var parameters = new NavigationParameters
                {
                    {"StartDate", args.Datetime},
                    {"EventsList", _events}
                };

                await NavigationService.NavigateAsync("NavigationPage/CalendarEventViewModel", parameters, true);
            }
        }

        /// <summary>
        /// Opens the event's form, as a tap on its cell does; the form saves and deletes the event
        /// and the calendar reloads on the change it is told of.
        /// </summary>
        private async Task OnAppointmentTappedCommand(ExtendedScheduleAppointment appointment)
        {
            var parameters = new NavigationParameters
            {
                { "EventId", appointment.Id },
                { "EventType", appointment.Type },
                { "EventsList", _events }
            };

            await NavigationService.NavigateAsync("CalendarEventViewModel", parameters);
        }

        /// <summary>
        /// The flags go to CalendarData.RefreshCalendar first, and then the appointments are
        /// rebuilt from its Events; the view moves only when moveToDate is true.
        /// </summary>
        private async Task RefreshCalendar(DateTime date, bool refreshEvents = false, bool refreshDairyPage = false, bool moveToDate = false)
        {
            await CalendarData.RefreshCalendar(date, refreshEvents, refreshDairyPage);

            UpdateEvents(date, moveToDate);
        }

        private async Task LoadCalendar(DateTime date)
        {
            // Loads month events for date through CalendarData, then rebuilds the day and moves
            // the view, since moveToData defaults to true.
            await CalendarData.LoadCalendarMonthEvents(date);

            UpdateEvents(date);
        }

        private void UpdateEvents(DateTime date, bool moveToData = true)
        {
            // Filtering always uses SelectedDate, so date only feeds the fallback MoveToDate
            // below.
            var eventsFilter = CalendarData.Events.Where(x => x.StartDate.Date == SelectedDate.Date);

            var scheduleEvents = eventsFilter.Select(x => ConvertToSchedule(x));

            // Events is replaced with a new collection rather than edited, so one property change
            // covers the whole day.
            Events = new ObservableCollection<ExtendedScheduleAppointment>(scheduleEvents);

            // Levels are computed only after Events holds every appointment of the day, since each
            // level counts the others.
            foreach (var appointment in Events)
            {
                var concurrenceLevel = GetEventConcurrenceLevel(appointment);
                appointment.ConcurrenceLevel = concurrenceLevel;
            }

            if (moveToData)
            {
                // Moves to the first appointment in list order, or to 08:00 of date when the day
                // is empty.
                MoveToDate = Events.Count > 0 ? Events[0].StartTime : date.Date.AddHours(8);
            }
        }

        private ExtendedScheduleAppointment ConvertToSchedule(CalendarEventDTO e)
        {
            // EndTime keeps the start day and adds the difference of the clock times, plus a day
            // when the end clock time is earlier. For 22:30 to 01:15 that gives 75 - 1350 + 1440 =
            // 165 minutes, ending 01:15 the next day. The end date itself only becomes
            // EndRecurrenceDate, and equal clock times give a zero-length appointment.
            var schedule = new ExtendedScheduleAppointment
            {
                Id = e.Id,
                StartTime = e.StartDate.DateTime,
                EndTime = e.StartDate.DateTime.AddMinutes(e.EndDate.TimeOfDay.TotalMinutes -
                                                            e.StartDate.TimeOfDay.TotalMinutes +
                                                            (e.EndDate.TimeOfDay < e.StartDate.TimeOfDay ? TimeSpan.FromDays(1).TotalMinutes : 0)),
                EndRecurrenceDate = e.EndDate.Date,
                Subject = e.Title,
                Color = ColorHelper.GetEventColor(e.ColorValue),
                Type = e.Type,
                HasAttachments = e.HasAttachments,
                UserImage = _userPhoto,
                ExternalCalendarName = e.ExternalCalendarTitle,
                ReminderItem = e.ReminderItem
            };

            // Removes the appointment from whatever collection Events holds when the action runs.
            schedule.RemoveFromParent = () =>
            {
                Events.Remove(schedule);
            };
            schedule.OptionsCommand = new XCommand(() => OnContextOptionsCommand(schedule));
            schedule.OnCellTappedCommand = new XCommand(() => OnAppointmentTappedCommand(schedule));

            return schedule;
        }

        /// <summary>
        /// Returns the largest number of appointments, e itself included, that overlap any
        /// one-minute slice of e. For A from 09:00 to 10:00 and B from 09:30 to 09:45, the slices
        /// from 09:30 to 09:45 count both, so each gets level 2; touching ends, such as a slice
        /// ending at 09:30, do not count.
        /// </summary>
        private int GetEventConcurrenceLevel(ExtendedScheduleAppointment e)
        {
            // Pre-filters the day to appointments overlapping e, using the same three tests that
            // are applied to each slice below.
            var eventsInTimeRage = Events.Where(x =>
                (x.StartTime >= e.StartTime && x.StartTime < e.EndTime) ||
                (x.EndTime > e.StartTime && x.EndTime <= e.EndTime) ||
                (x.StartTime <= e.StartTime && x.EndTime >= e.EndTime));

            var indexStartDateTime = e.StartTime;

            var minutesRange = 1;

            DateTime indexEndDateTime;

            List<int> concurrences = new List<int>();

            while (indexStartDateTime < e.EndTime)
            {
                // The last slice is cut at EndTime when the duration is not a whole number of
                // minutes.
                if (indexStartDateTime.AddMinutes(minutesRange) > e.EndTime)
                {
                    indexEndDateTime = e.EndTime;
                }
                else
                {
                    indexEndDateTime = indexStartDateTime.AddMinutes(minutesRange);
                }

                int concurrence = eventsInTimeRage.Where(x =>
                    (x.StartTime >= indexStartDateTime && x.StartTime < indexEndDateTime) ||
                    (x.EndTime > indexStartDateTime && x.EndTime <= indexEndDateTime) ||
                (x.StartTime <= indexStartDateTime && x.EndTime >= indexEndDateTime)).Count();

                concurrences.Add(concurrence);

                indexStartDateTime = indexStartDateTime.AddMinutes(minutesRange);
            }

            // A zero-length appointment runs no slice and gets level 0.
            if (concurrences.Count > 0)
            {
                return concurrences.Max();
            }

            return 0;
        }
    }
}
