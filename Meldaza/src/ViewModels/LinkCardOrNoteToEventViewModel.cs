/*
 * Lets the user link one card or note, received through navigation, to one calendar event. Events
 * are fetched a whole month at a time and kept in CalendarInlineEvents, with _monthLoaded
 * recording which months are already present, and VisibleInLineEvents holds one entry per day for
 * the calendar. Changing ActualDate or SelectedDate loads the month if needed and rebuilds the
 * selected day's rows with each row's current link state. Ticking a row clears the others, and the
 * link command links the item to the ticked event and then navigates back.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Meldaza.Contracts;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Services;
using Syncfusion.SfCalendar.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static System.DateTime;

using Main = main_shared.ModelsDTO;

namespace Meldaza.ViewModels
{
    public class LinkCardOrNoteToEventViewModel : ViewModelBase
    {
        public const string CardOrNoteParameter = "Note";
        public ICommand SelectionChangedCommand { get; }
        public ICommand LinkNoteToEventCommand { get; }
        public ICommand CheckCommand { get; }
        public ICommand OpenYearPopupCommand { get; }
        public CalendarEventCollection CalendarInlineEvents { get; }
        CalendarEventCollection _visibleInLineEvents;
        public CalendarEventCollection VisibleInLineEvents { get => _visibleInLineEvents; set => SetProperty(ref _visibleInLineEvents, value); }

        Main.HomeItemDTO _cardOrNote;
        public Main.HomeItemDTO CardOrNote
        {
            get => _cardOrNote;
            set 
            {
                SetProperty(ref _cardOrNote, value); 
                // The title follows the item and falls back to empty when the item is null.
                Title = value?.Title ?? string.Empty;
            }
        }
        List<MonthItem> _months;
        public List<MonthItem> Months { get=>_months; set => SetProperty(ref _months, value); }
        DateTime _actualDate;
        public DateTime ActualDate
        {
            get => _actualDate;
            set
            {
                if (SetProperty(ref _actualDate, value))
                {
                    // The reload runs only when the value really changed; it loads the month of
                    // the new value, but the day list is still built from SelectedDate.
                    ExecuteBlocking(LoadEventsAndUpdateSelectable, value).DoAwait();
                }
            }
        }
        bool _showBottomStack = false;
        public bool ShowBottomStack { get => _showBottomStack; set => SetProperty(ref _showBottomStack, value); }

        DateTime _selectedDate;
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (SetProperty(ref _selectedDate, value))
                {
                    ExecuteBlocking(LoadEventsAndUpdateSelectable, value).DoAwait();
                }
            }
        }

        ObservableCollection<CalendarInlineEventWithId> _dayEvents;
        public ObservableCollection<CalendarInlineEventWithId> DayEvents
        {
            get => _dayEvents;
            set
            {
                if (SetProperty(ref _dayEvents, value))
                {
                    // Every reload assigns a new collection, so the bottom panel's visibility is
                    // recomputed each time and it shows only when the selected day has events.
                    ShowBottomStack = DayEvents.Count > 0;
                }
            }
        }

        /// <summary>
        /// Both properties are computed from the rows and have no notification of their own, so
        /// they are raised explicitly after the rows change.
        /// </summary>
        public bool CanLinkEventToCardOrNote => SelectableEvents.Any(e => e.IsSelected);
        public bool HasSelectableEvents => SelectableEvents.Count > 0;

        ObservableCollection<SelectableEvent> _selectableEvents;
        public ObservableCollection<SelectableEvent> SelectableEvents { get => _selectableEvents; set => SetProperty(ref _selectableEvents, value); }

        /// <summary>
        /// Keys are the first day of each month already fetched; DateTime equality compares ticks
        /// only, so the Utc kind on the key does not affect lookups.
        /// </summary>
        HashSet<DateTime> _monthLoaded;

        public LinkCardOrNoteToEventViewModel(INavigationService navigationService) : base(navigationService)
        {
            SelectionChangedCommand = new XCommand<MonthItem>(OnSelectionChangedCommand);
            LinkNoteToEventCommand= new XCommand(OnLinkNoteToEventCommand);
            CheckCommand = new XCommand<SelectableEvent>(OnCheckCommand);
            OpenYearPopupCommand = new XCommand(OnOpenYearPopupCommand);
            SelectableEvents = new ObservableCollection<SelectableEvent>();
            CalendarInlineEvents = new CalendarEventCollection();
            VisibleInLineEvents = new CalendarEventCollection();
            _monthLoaded = new HashSet<DateTime>();

        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(CardOrNoteParameter))
            {
                CardOrNote = parameters.GetValue<Main.HomeItemDTO>(CardOrNoteParameter);
            }

            CreateMonthList();
            // The current month is fetched before the dates are set. The chained assignment then
            // gives SelectedDate and ActualDate the same moment, and since both differ from their
            // defaults each setter runs its own reload, which finds the month already cached.
            await LoadDateIfNeeded(Now);
            ActualDate = SelectedDate = Now;
        }

        async Task LoadEventsAndUpdateSelectable(DateTime date)
        {
            await LoadDateIfNeeded(date);
            // The filter uses SelectedDate rather than the argument, so moving ActualDate to
            // another month loads that month but keeps listing the selected day. The cast holds
            // because every entry in CalendarInlineEvents is created by Convert.
            DayEvents = new ObservableCollection<CalendarInlineEventWithId>(CalendarInlineEvents.Where(x => x.StartTime.Date == SelectedDate.Date).Cast<CalendarInlineEventWithId>());
            SelectableEvents.Clear();
            foreach (var @event in DayEvents)
            {
                // The link state is queried for one event at a time, in order, so the rows keep
                // the same order as DayEvents.
                var isSelected = await CalendarEventService.IsCardOrNoteLinkedToEvent(CardOrNote, @event.CalendarEvent);

                SelectableEvents.Add(new SelectableEvent(@event, isSelected, OnElementSectionChanged));
            }

            RaisePropertiesChanged(nameof(CanLinkEventToCardOrNote), nameof(HasSelectableEvents));
        }

        /// <summary>
        /// Loads calendar events for the month of the given date.
        /// Triggers a calendar events load only if month has not been loaded, else does nothing. 
        /// </summary>
        /// <param name="date">The date for which to get calendar events.</param>
        async Task LoadDateIfNeeded(DateTime date)
        {
            // Creates a DateTime object of the first day of the month of the arg date to be stored in _monthLoaded
            var cannonical = new DateTime(date.Year, date.Month, 1, 0, 0, 0, DateTimeKind.Utc);
            // Any day of a month, at any time, maps to the 1st of that month at midnight, so a
            // second date in the same month skips the fetch.
            if (!_monthLoaded.Contains(cannonical))
            {
                foreach (var d in await CalendarEventService.ReloadOfOrderedCalendarEventsForAMonth(date.Year, date.Month, false))
                {
                    CalendarInlineEvents.Add(Convert(d));
                }

                SetInLineEventsVisibility();
                // The month is recorded only after its events were added; if the fetch throws, the
                // month stays unmarked and the next call tries it again.
                _monthLoaded.Add(cannonical);
            }
        }

        void SetInLineEventsVisibility()
        {
            // The list is rebuilt from scratch on each load, so it reflects every month cached so
            // far.
            VisibleInLineEvents.Clear();

            // Events are grouped by calendar day, and the first event of each group in insertion
            // order is kept, newest day first. For example, three events on one day and two on
            // another give two visible entries.
            CalendarInlineEvents.GroupBy(s => s.StartTime.Date).OrderByDescending(c => c.Key).Select(std => new { Day = std.Key, Events = std })
                .ForEach(x => VisibleInLineEvents.Add(x.Events.First()));
        }

        /// <summary>
        /// This is handed to every SelectableEvent so the link button's enabled state can be
        /// refreshed from the rows.
        /// </summary>
        void OnElementSectionChanged(SelectableEvent e)
        {
            RaisePropertyChanged(nameof(CanLinkEventToCardOrNote));
        }

        void CreateMonthList()
        {
            // MonthNames holds thirteen entries, the last one empty for twelve-month calendars,
            // which is why the loop stops one short.
            var names = DateTimeFormatInfo.CurrentInfo.MonthNames.ToList();

            Months = new List<MonthItem>();
            for (int i = 0; i < names.Count - 1; i++)
            {
                // The current month is marked by comparing each name with the full month name of
                // now in the current culture.
                Months.Add(new MonthItem { Name = names[i], IsSelected = names[i] == Now.ToString("MMMM") });
            }
        }

        Task OnSelectionChangedCommand(MonthItem month)
        {
            Months.ForEach(x => x.IsSelected = false);
            month.IsSelected = true;

            // The list position gives the month number, so index 2 becomes month 3. The day is
            // reset to 1, the year is kept, and the setter triggers the load.
            ActualDate = new DateTime(ActualDate.Year, Months.FindIndex(x => x.Name == month.Name) + 1, 1);

            return Task.CompletedTask;
        }

        async Task OnLinkNoteToEventCommand()
        {
            var res = await ExecuteBlocking(async () =>
            {
                // SingleOrDefault relies on at most one row being ticked, which OnCheckCommand
                // maintains.
                var selectedEvent = SelectableEvents.SingleOrDefault(e => e.IsSelected);
                // The note or card is linked to the event ticked; with none ticked nothing is linked.
                if (selectedEvent != null)
                {
                    await CalendarEventService.LinkHomeItemToCalendarEvent(new[] { CardOrNote }, selectedEvent.EventObject, true);
                }
            });

            // The page (opened by navigation) closes after the blocking call has returned.
            await NavigationService.GoBackAsync();
        }

        Task OnCheckCommand(SelectableEvent calendarEvent)
        {
            // behaviour de radio button, solo una elección posible
            foreach (var item in SelectableEvents)
            {
                item.IsSelected = false;
            }
            calendarEvent.IsSelected = true;

            return Task.CompletedTask;
        }

        /// <summary>
        /// The DTO is wrapped so the original event and its id travel with the calendar entry; the
        /// colour is read from the application resources under a fixed key.
        /// </summary>
        CalendarInlineEventWithId Convert(Main.CalendarEventDTO e) =>
            new CalendarInlineEventWithId()
            {
                CalendarEvent = e,
                EventId = e.Id,
                StartTime = e.StartDate.DateTime,
                EndTime = e.EndDate.DateTime,
                Subject = e.Title,
                Color = (Color)Application.Current.Resources["CalendarDayWithEventColor"],


            };

        async Task OnOpenYearPopupCommand()
        {
            var result = await YearPickerPopupPage.Show(ActualDate.Year, PopupNavigationService);

            // A null result leaves the date unchanged.
            if (result.HasValue)
            {
                // The day is clamped to the target month's length, so the 29th of February moved
                // to a non-leap year becomes the 28th.
                ActualDate = new DateTime(result.Value, ActualDate.Month, Math.Min(ActualDate.Day, DaysInMonth(result.Value, ActualDate.Month)));
            }
        }
    }
}
