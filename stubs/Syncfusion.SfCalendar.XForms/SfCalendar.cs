// Stand-in for the Syncfusion calendar view (SfCalendar), which NuGet serves only with a paid
// licence. It is a Grid that shows the weeks around MoveToDate (NumberOfWeeksInView: 1 or 6) as a
// row of day names and one label a day: "12" a day, "12•" a day with an event of DataSource,
// "[12]" a selected day. Tapping a day selects it: SelectedDate in SingleSelection; in
// RangeSelection a first tap selects that day and a second extends the range to the day tapped.
// Moving to another month raises MonthChanged.
using System.Collections.Specialized;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public class SfCalendar : Grid
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(CalendarEventCollection), typeof(SfCalendar), null,
                propertyChanged: (b, o, n) => ((SfCalendar)b).OnDataSourceChanged((CalendarEventCollection)o, (CalendarEventCollection)n));

        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfCalendar), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfCalendar)b).Build());

        public static readonly BindableProperty SelectedRangeProperty =
            BindableProperty.Create(nameof(SelectedRange), typeof(SelectionRange), typeof(SfCalendar), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfCalendar)b).Build());

        public static readonly BindableProperty MoveToDateProperty =
            BindableProperty.Create(nameof(MoveToDate), typeof(DateTime), typeof(SfCalendar), default(DateTime),
                propertyChanged: (b, o, n) => ((SfCalendar)b).OnMoveToDateChanged((DateTime)o, (DateTime)n),
                defaultValueCreator: b => DateTime.Today);

        public static readonly BindableProperty NumberOfWeeksInViewProperty =
            BindableProperty.Create(nameof(NumberOfWeeksInView), typeof(int), typeof(SfCalendar), 6,
                propertyChanged: (b, o, n) => ((SfCalendar)b).Build());

        private List<string> _customDayLabels;

        public SfCalendar()
        {
            Build();
        }

        public event EventHandler<MonthChangedEventArgs> MonthChanged;

        public CalendarEventCollection DataSource
        {
            get => (CalendarEventCollection)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public SelectionRange SelectedRange
        {
            get => (SelectionRange)GetValue(SelectedRangeProperty);
            set => SetValue(SelectedRangeProperty, value);
        }

        /// <summary>The date shown: setting it moves the view; after MonthChanged it holds the month shown.</summary>
        public DateTime MoveToDate
        {
            get => (DateTime)GetValue(MoveToDateProperty);
            set => SetValue(MoveToDateProperty, value);
        }

        public int NumberOfWeeksInView
        {
            get => (int)GetValue(NumberOfWeeksInViewProperty);
            set => SetValue(NumberOfWeeksInViewProperty, value);
        }

        public SelectionMode SelectionMode { get; set; }

        public bool EnableSwiping { get; set; }

        public bool ShowInlineEvents { get; set; }

        public DateTime MinDate { get; set; } = DateTime.MinValue;

        public DateTime MaxDate { get; set; } = DateTime.MaxValue;

        public View HeaderView { get; set; }

        public MonthViewSettings MonthViewSettings { get; set; } = new MonthViewSettings();

        public YearViewSettings YearViewSettings { get; set; } = new YearViewSettings();

        /// <summary>The day names shown, Sunday first; the culture's short names when not set.</summary>
        public List<string> CustomDayLabels
        {
            get => _customDayLabels;
            set
            {
                _customDayLabels = value;
                Build();
            }
        }

        private void OnDataSourceChanged(CalendarEventCollection oldEvents, CalendarEventCollection newEvents)
        {
            if (oldEvents != null)
            {
                oldEvents.CollectionChanged -= OnEventsChanged;
            }
            if (newEvents != null)
            {
                newEvents.CollectionChanged += OnEventsChanged;
            }
            Build();
        }

        private void OnEventsChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        private void OnMoveToDateChanged(DateTime oldDate, DateTime newDate)
        {
            Build();
            if (oldDate.Year != newDate.Year || oldDate.Month != newDate.Month)
            {
                MonthChanged?.Invoke(this, new MonthChangedEventArgs());
            }
        }

        private void Select(DateTime day)
        {
            if (SelectionMode == SelectionMode.RangeSelection)
            {
                var range = SelectedRange;
                SelectedRange = range?.StartDate != null && range.StartDate == range.EndDate
                    ? new SelectionRange(day < range.StartDate ? day : range.StartDate, day < range.StartDate ? range.EndDate : day)
                    : new SelectionRange(day, day);
            }
            else
            {
                SelectedDate = day;
            }
        }

        private bool IsSelected(DateTime day) =>
            SelectionMode == SelectionMode.RangeSelection
                ? SelectedRange?.StartDate?.Date <= day && day <= SelectedRange?.EndDate?.Date
                : SelectedDate?.Date == day;

        private void Build()
        {
            Children.Clear();
            var labels = CustomDayLabels ?? CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames.ToList();
            for (var i = 0; i < 7; i++)
            {
                Children.Add(new Label { Text = labels[i] }, i, 0);
            }

            // Weeks start on Sunday; a month view starts with the week of the 1st. A date bound
            // before its source is set (DateTime's default) shows today.
            var moveTo = MoveToDate == default ? DateTime.Today : MoveToDate;
            var shown = NumberOfWeeksInView == 1 ? moveTo.Date : new DateTime(moveTo.Year, moveTo.Month, 1);
            var first = shown.AddDays(-(int)shown.DayOfWeek);
            for (var i = 0; i < 7 * NumberOfWeeksInView; i++)
            {
                var day = first.AddDays(i);
                var hasEvent = DataSource?.Any(e => e.StartTime.Date <= day && day <= e.EndTime.Date) == true;
                var text = day.Day + (hasEvent ? "•" : "");
                var label = new Label { Text = IsSelected(day) ? $"[{text}]" : text };
                label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Select(day)) });
                Children.Add(label, i % 7, 1 + i / 7);
            }
        }
    }
}
