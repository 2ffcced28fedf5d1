// Stand-in for the Syncfusion calendar's event and settings types (CalendarInlineEvent,
// CalendarEventCollection, SelectionRange, MonthViewSettings, YearViewSettings), which NuGet serves
// only with a paid licence. The settings are colours and sizes: with no screen they only hold what
// the pages set.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum SelectionMode
    {
        SingleSelection,
        RangeSelection
    }

    public class CalendarInlineEvent
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string Subject { get; set; }

        public Color Color { get; set; }
    }

    public class CalendarEventCollection : ObservableCollection<CalendarInlineEvent>
    {
    }

    /// <summary>The days chosen in RangeSelection mode, first to last.</summary>
    public class SelectionRange
    {
        public SelectionRange(DateTime? startDate, DateTime? endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime? StartDate { get; }

        public DateTime? EndDate { get; }
    }

    public class MonthChangedEventArgs : EventArgs
    {
    }

    public class MonthViewSettings : BindableObject
    {
        private static BindableProperty Create<T>(string name) => BindableProperty.Create(name, typeof(T), typeof(MonthViewSettings), default(T));

        public static readonly BindableProperty CurrentMonthBackgroundColorProperty = Create<Color>(nameof(CurrentMonthBackgroundColor));
        public static readonly BindableProperty DateSelectionColorProperty = Create<Color>(nameof(DateSelectionColor));
        public static readonly BindableProperty DayHeaderBackgroundColorProperty = Create<Color>(nameof(DayHeaderBackgroundColor));
        public static readonly BindableProperty DisabledBackgroundColorProperty = Create<Color>(nameof(DisabledBackgroundColor));
        public static readonly BindableProperty HeaderBackgroundColorProperty = Create<Color>(nameof(HeaderBackgroundColor));
        public static readonly BindableProperty PreviousMonthBackgroundColorProperty = Create<Color>(nameof(PreviousMonthBackgroundColor));
        public static readonly BindableProperty SelectionRadiusProperty = Create<double>(nameof(SelectionRadius));
        public static readonly BindableProperty TodayBorderColorProperty = Create<Color>(nameof(TodayBorderColor));
        public static readonly BindableProperty TodaySelectionBackgroundColorProperty = Create<Color>(nameof(TodaySelectionBackgroundColor));
        public static readonly BindableProperty TodayTextColorProperty = Create<Color>(nameof(TodayTextColor));

        public Color CurrentMonthBackgroundColor { get => (Color)GetValue(CurrentMonthBackgroundColorProperty); set => SetValue(CurrentMonthBackgroundColorProperty, value); }
        public Color DateSelectionColor { get => (Color)GetValue(DateSelectionColorProperty); set => SetValue(DateSelectionColorProperty, value); }
        public Color DayHeaderBackgroundColor { get => (Color)GetValue(DayHeaderBackgroundColorProperty); set => SetValue(DayHeaderBackgroundColorProperty, value); }
        public Color DisabledBackgroundColor { get => (Color)GetValue(DisabledBackgroundColorProperty); set => SetValue(DisabledBackgroundColorProperty, value); }
        public Color HeaderBackgroundColor { get => (Color)GetValue(HeaderBackgroundColorProperty); set => SetValue(HeaderBackgroundColorProperty, value); }
        public Color PreviousMonthBackgroundColor { get => (Color)GetValue(PreviousMonthBackgroundColorProperty); set => SetValue(PreviousMonthBackgroundColorProperty, value); }
        public double SelectionRadius { get => (double)GetValue(SelectionRadiusProperty); set => SetValue(SelectionRadiusProperty, value); }
        public Color TodayBorderColor { get => (Color)GetValue(TodayBorderColorProperty); set => SetValue(TodayBorderColorProperty, value); }
        public Color TodaySelectionBackgroundColor { get => (Color)GetValue(TodaySelectionBackgroundColorProperty); set => SetValue(TodaySelectionBackgroundColorProperty, value); }
        public Color TodayTextColor { get => (Color)GetValue(TodayTextColorProperty); set => SetValue(TodayTextColorProperty, value); }
    }

    public class YearViewSettings : BindableObject
    {
        private static BindableProperty Create(string name) => BindableProperty.Create(name, typeof(Color), typeof(YearViewSettings), default(Color));

        public static readonly BindableProperty HeaderBackgroundProperty = Create(nameof(HeaderBackground));
        public static readonly BindableProperty LayoutBackgroundProperty = Create(nameof(LayoutBackground));
        public static readonly BindableProperty MonthLayoutBackgroundProperty = Create(nameof(MonthLayoutBackground));

        public Color HeaderBackground { get => (Color)GetValue(HeaderBackgroundProperty); set => SetValue(HeaderBackgroundProperty, value); }
        public Color LayoutBackground { get => (Color)GetValue(LayoutBackgroundProperty); set => SetValue(LayoutBackgroundProperty, value); }
        public Color MonthLayoutBackground { get => (Color)GetValue(MonthLayoutBackgroundProperty); set => SetValue(MonthLayoutBackgroundProperty, value); }
    }
}
