/*
 * Keeps a month's calendar events, one day marker per date and the active agenda's diary pages in
 * memory for a calendar view. LoadCalendarMonthEvents fetches a month's events, merges them into
 * Events and adds at most one inline event per date to EventsOnePerDay. If an agenda is active, it
 * then does the same for that agenda's diary pages. The set of dates that already have a marker is
 * shared by events and diary pages, so the first item on a date claims it. RefreshCalendar can
 * clear the event state before a load, so markers for a month already shown are built again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Mvvm;
using Meldaza.Models;
using Syncfusion.SfCalendar.XForms;
using sync_shared.Services.OpenAPI.v1;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    public class CalendarDataManagment : BlockingBase
    {
        private HashSet<DateTime> _monthEventLoaded;
        private List<CalendarEventDTO> _events;
        private CalendarEventCollection _eventsOnePerDay;
        /// <summary>
        /// Dates (no time part) that already have a marker in EventsOnePerDay, from events or diary
        /// pages; it persists across loads until RefreshCalendar is called with events set.
        /// </summary>
        private HashSet<DateTime> _eventsDaysWithEvents;


        private HashSet<DateTime> _monthDairyLoaded;
        private List<CalendarPageDTO> _dairyPages;
        private AgendaDTO _activeAgenda;

        private Color _eventDotColor;
        
        public CalendarDataManagment()
        {
            _events = new List<CalendarEventDTO>();
            _eventsOnePerDay = new CalendarEventCollection();
            _eventsDaysWithEvents = new HashSet<DateTime>();
            _dairyPages = new List<CalendarPageDTO>();

            _monthEventLoaded = new HashSet<DateTime>();
            _monthDairyLoaded = new HashSet<DateTime>();

            // Every marker built in this class takes this single resource color.
            _eventDotColor = (Color) App.Current.Resources["CalendarDayWithEventColor"];
        }

        public AgendaDTO ActiveAgenda
        {
            get => _activeAgenda;
            set => SetProperty(ref _activeAgenda, value);
        }

        public List<CalendarPageDTO> DairyPages
        {
            get => _dairyPages;
            set => SetProperty(ref _dairyPages, value);
        }
        public List<CalendarEventDTO> Events
        {
            get => _events;
            set => SetProperty(ref _events, value);
        }

        public CalendarEventCollection EventsOnePerDay
        {
            get => _eventsOnePerDay;
            set => SetProperty(ref _eventsOnePerDay, value);
        }

        /// <summary>
        /// With events set, the event list, markers and marked dates are replaced by empty ones
        /// before the load, so stale markers disappear. With neither flag set it just loads the
        /// month again.
        /// </summary>
        public async Task RefreshCalendar(DateTime date, bool events=false, bool dairyPages=false)
        {
            
            if (events)
            {
                _monthEventLoaded  = new HashSet<DateTime>();
                Events = new List<CalendarEventDTO>();
                EventsOnePerDay = new CalendarEventCollection();
                _eventsDaysWithEvents = new HashSet<DateTime>();
            }

            if (dairyPages)
            {
                _monthDairyLoaded = new HashSet<DateTime>();
            }

            await LoadCalendarMonthEvents(date);
        }

        public async Task LoadCalendarMonthEvents(DateTime date)
        {
            var monthDate = new DateTime(date.Year, date.Month, 1, 0, 0, 0, DateTimeKind.Utc);
            var listCalendarItems =
                await CalendarEventService.ReloadOfOrderedCalendarEventsForAMonth(date.Year, date.Month, true);

            // Assignment events from every earlier load are dropped before the loop, so only
            // assignments from this month's response remain in Events.
            Events.RemoveAll(e => e.Type == CalendarType.Assignment);
            foreach(var calendarEvent in listCalendarItems)
            {
                // End is rebuilt as start plus the time-of-day gap, since a recurrent event's stored end
                // date is the end of its recurrence. Example: 09:00 to 10:30 gives start plus 90 minutes.
                // An end time of day earlier than the start falls on the next day.
                calendarEvent.EndDate = new DateTime(calendarEvent.StartDate.DateTime.Ticks).AddMinutes(calendarEvent.EndDate.TimeOfDay.TotalMinutes -
                                                                           calendarEvent.StartDate.TimeOfDay
                                                                               .TotalMinutes +
                                                                           (calendarEvent.EndDate.TimeOfDay < calendarEvent.StartDate.TimeOfDay ? TimeSpan.FromDays(1).TotalMinutes : 0));
   

                // An event seen before (its id, on that day: a recurrent one is there every day)
                // is replaced by the fresh copy, so Events never holds the same one twice.
                if (Events.Where(o => o.Id == calendarEvent.Id && o.StartDate == calendarEvent.StartDate).FirstOrDefault() == null)
                {
                    Events.Add(calendarEvent);
                }
                else
                {
                    // The replacement is appended at the end, so a refreshed event changes its
                    // place in the list.
                    var itemPresent =
                        Events.FirstOrDefault(o =>
                            o.Id == calendarEvent.Id && o.StartDate == calendarEvent.StartDate);
                    
                    if (itemPresent != null)
                    {
                        Events.Remove(itemPresent);
                        Events.Add(calendarEvent);
                    }
                }

                // Only the first item seen on a date gets a marker. Example: two events on the
                // 5th, and only the first one in the response order is converted; a date marked in
                // an earlier load is skipped too.
                if (_eventsDaysWithEvents.Contains(calendarEvent.StartDate.Date))
                    continue;

                _eventsDaysWithEvents.Add(calendarEvent.StartDate.Date);
                
                // ConvertToCalendar runs twice here, building a separate instance for the check
                // and for the add.
                if (!EventsOnePerDay.Contains(ConvertToCalendar(calendarEvent, _eventDotColor)))
                    EventsOnePerDay.Add(ConvertToCalendar(calendarEvent, _eventDotColor));
            }

            // Diary pages load only when an agenda is active; only the month number is passed to
            // the service, not the year.
            if (_activeAgenda != null)
            {
                //LoadDairyPages
                var tasks = await CalendarPageService.GetCalendarPagesForMonth(_activeAgenda.Id, date.Month);

                foreach (var platform in tasks)
                {
                    // A page covering several dates gets one marker per date, both ends included.
                    // Example: 3rd to 5th gives days = 2, and i = 0..2 marks the 3rd, 4th and 5th.
                    if (platform.StartDateRange.Date != platform.EndDateRange.Date)
                    {
                        var days = (platform.EndDateRange.Date - platform.StartDateRange.Date).Days;
                        for (int i = 0; i <= days; i++)
                        {
                            var inlineEvent = CreateCalendarEventForDairyPages(platform);
                            inlineEvent.StartTime = platform.StartDateRange.Date.AddDays(i);
                            inlineEvent.EndTime = platform.StartDateRange.Date.AddDays(i);
                            
                            // This continue only skips the current date; the later dates of the
                            // same page are still tried.
                            if (_eventsDaysWithEvents.Contains(inlineEvent.StartTime.Date))
                                continue;

                            _eventsDaysWithEvents.Add(inlineEvent.StartTime.Date);
                            
                            if (!EventsOnePerDay.Contains(inlineEvent))
                                EventsOnePerDay.Add(inlineEvent);
                        }
                    }
                    else
                    {
                        if (_eventsDaysWithEvents.Contains(platform.StartDateRange.Date))
                            continue;

                        _eventsDaysWithEvents.Add(platform.StartDateRange.Date);
                        
                        if (!EventsOnePerDay.Contains(CreateCalendarEventForDairyPages(platform)))
                            EventsOnePerDay.Add(CreateCalendarEventForDairyPages(platform));
                    }
                }

                // The field is assigned directly, bypassing SetProperty, so the notification below
                // is raised by hand; it is raised even when no agenda is active.
                _dairyPages = tasks.ToList();
            }

            RaisePropertyChanged(nameof(DairyPages));
        }

        /// <summary>
        /// Removes the diary page with this id and the first event whose reminder item points at
        /// this id, returning true if either was removed. EventsOnePerDay and the marked dates are
        /// not changed here.
        /// </summary>
        public bool ElementDeleted(string id)
        {
            var operationResult = false;
            
            var pageToUpdate = _dairyPages.FirstOrDefault(p => p.Id == id);
            if (pageToUpdate != null)
            {
                _dairyPages.Remove(pageToUpdate);
                RaisePropertyChanged(nameof(DairyPages));
                operationResult = true;
            }

            var calendarToUpdate = Events.FirstOrDefault(p => p.ReminderItem != null && p.ReminderItem.HomeItemId == id);
            if (calendarToUpdate != null)
            {
                Events.Remove(calendarToUpdate);
                operationResult = true;
            }
            
            return operationResult;
        }

        /// <summary>
        /// Builds a zero-length marker at the page's start, flagged as a diary page and carrying
        /// the page id instead of an event.
        /// </summary>
        private CalendarInlineEventWithId CreateCalendarEventForDairyPages(CalendarPageDTO calendarPageDTO)
        {
            return new CalendarInlineEventWithId
            {
                IsDairyPageEvent = true,
                EventId = calendarPageDTO.Id,
                Color = _eventDotColor,
                StartTime = calendarPageDTO.StartDateRange.DateTime,
                EndTime = calendarPageDTO.StartDateRange.DateTime
            };
        }
        
        /// <summary>
        /// A given color overrides the event's own color; both calls in this class pass the shared
        /// marker color, so ColorHelper is used only when no color is given.
        /// </summary>
        private CalendarInlineEventWithId ConvertToCalendar(CalendarEventDTO e, Color? color = null)
        {
            return new CalendarInlineEventWithId
            {
                CalendarEvent = e,
                EventId = e.Id,
                StartTime = e.StartDate.DateTime,
                EndTime = e.EndDate.DateTime,
                Subject = e.Title,
                Color = color ?? Meldaza.Helpers.ColorHelper.GetEventColor(e.ColorValue),
                Type = e.Type,
                HasAttachments = e.HasAttachments,
                ExternalCalendarName = e.ExternalCalendarTitle,
                ReminderItem = e.ReminderItem,
            };
        }
    }
}
