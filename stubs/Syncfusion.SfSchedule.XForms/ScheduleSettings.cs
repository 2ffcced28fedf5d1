// Stand-in for the Syncfusion schedule's appointment and settings types (ScheduleAppointment,
// CellTappedEventArgs, DayViewSettings, DayLabelSettings, SelectionStyle), which NuGet serves only
// with a paid licence. Colours and sizes only hold what the pages set; the hours and the time
// format shape the day the schedule shows.
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public enum ScheduleView
    {
        DayView
    }

    public class ScheduleAppointment
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string Subject { get; set; }

        public Color Color { get; set; }
    }

    /// <summary>A tap on the schedule: the appointment tapped, or null for an empty time slot.</summary>
    public class CellTappedEventArgs : EventArgs
    {
        public CellTappedEventArgs(object appointment, DateTime datetime)
        {
            Appointment = appointment;
            Datetime = datetime;
        }

        public object Appointment { get; }

        public DateTime Datetime { get; }
    }

    public class DayLabelSettings : BindableObject
    {
        public string TimeFormat { get; set; } = "HH:mm";

        public Color TimeLabelColor { get; set; }

        public double TimeLabelSize { get; set; }
    }

    public class DayViewSettings : BindableObject
    {
        private static BindableProperty Create(string name) => BindableProperty.Create(name, typeof(Color), typeof(DayViewSettings), default(Color));

        public static readonly BindableProperty NonWorkingHoursTimeSlotColorProperty = Create(nameof(NonWorkingHoursTimeSlotColor));
        public static readonly BindableProperty TimeSlotColorProperty = Create(nameof(TimeSlotColor));
        public static readonly BindableProperty VerticalLineColorProperty = Create(nameof(VerticalLineColor));

        public Color NonWorkingHoursTimeSlotColor { get => (Color)GetValue(NonWorkingHoursTimeSlotColorProperty); set => SetValue(NonWorkingHoursTimeSlotColorProperty, value); }
        public Color TimeSlotColor { get => (Color)GetValue(TimeSlotColorProperty); set => SetValue(TimeSlotColorProperty, value); }
        public Color VerticalLineColor { get => (Color)GetValue(VerticalLineColorProperty); set => SetValue(VerticalLineColorProperty, value); }

        public Color NonWorkingHoursTimeSlotBorderColor { get; set; }

        public Color TimeSlotBorderColor { get; set; }

        public double VerticalLineStrokeWidth { get; set; }

        public double StartHour { get; set; }

        public double EndHour { get; set; } = 24;

        public double WorkStartHour { get; set; } = 9;

        public double WorkEndHour { get; set; } = 18;

        public bool ShowAllDay { get; set; } = true;

        public DayLabelSettings DayLabelSettings { get; set; } = new DayLabelSettings();
    }

    public class SelectionStyle : BindableObject
    {
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(SelectionStyle), default(Color));

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SelectionStyle), default(Color));

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }

        public double BorderCornerRadius { get; set; }

        public double BorderThickness { get; set; }
    }
}
