// Stand-in for the Syncfusion schedule view (SfSchedule, day view), which NuGet serves only with a
// paid licence. It is a StackLayout that shows the day of MoveToDate from StartHour to EndHour: one
// label a time slot ("08:00", in DayLabelSettings.TimeFormat), and after the slot of its start, one
// view a DataSource appointment, made by AppointmentTemplate (a selector or a template) with the
// appointment as its BindingContext. Tapping a slot runs CellTappedCommand for an empty cell at
// that time; tapping an appointment runs it for its cell with the appointment (its views may
// handle their own taps too).
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    public class SfSchedule : StackLayout
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfSchedule), null,
                propertyChanged: (b, o, n) => ((SfSchedule)b).OnDataSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty CellTappedCommandProperty =
            BindableProperty.Create(nameof(CellTappedCommand), typeof(ICommand), typeof(SfSchedule));

        public static readonly BindableProperty MoveToDateProperty =
            BindableProperty.Create(nameof(MoveToDate), typeof(DateTime), typeof(SfSchedule), default(DateTime),
                propertyChanged: (b, o, n) => ((SfSchedule)b).Build(),
                defaultValueCreator: b => DateTime.Today);

        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfSchedule));

        private DataTemplate _appointmentTemplate;
        private DayViewSettings _dayViewSettings = new DayViewSettings();

        public SfSchedule()
        {
            Build();
        }

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        /// <summary>Run with a CellTappedEventArgs.</summary>
        public ICommand CellTappedCommand
        {
            get => (ICommand)GetValue(CellTappedCommandProperty);
            set => SetValue(CellTappedCommandProperty, value);
        }

        public DateTime MoveToDate
        {
            get => (DateTime)GetValue(MoveToDateProperty);
            set => SetValue(MoveToDateProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public DataTemplate AppointmentTemplate
        {
            get => _appointmentTemplate;
            set
            {
                _appointmentTemplate = value;
                Build();
            }
        }

        public DayViewSettings DayViewSettings
        {
            get => _dayViewSettings;
            set
            {
                _dayViewSettings = value;
                Build();
            }
        }

        public SelectionStyle SelectionStyle { get; set; }

        public ScheduleView ScheduleView { get; set; }

        public bool EnableNavigation { get; set; }

        public double HeaderHeight { get; set; }

        public double ViewHeaderHeight { get; set; }

        public double TimeIntervalHeight { get; set; }

        private void OnDataSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= OnItemsChanged;
            }
            if (newItems != null)
            {
                newItems.CollectionChanged += OnItemsChanged;
            }
            Build();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        private void Build()
        {
            Children.Clear();
            var day = MoveToDate.Date;
            var settings = DayViewSettings;
            var rows = new List<(double Minute, View View)>();

            for (var hour = (int)settings.StartHour; hour < settings.EndHour; hour++)
            {
                var time = day.AddHours(hour);
                var slot = new Label { Text = time.ToString(settings.DayLabelSettings?.TimeFormat ?? "HH:mm") };
                slot.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => TapSlot(time)) });
                rows.Add((hour * 60, slot));
            }

            foreach (var appointment in DataSource?.OfType<ScheduleAppointment>() ?? Enumerable.Empty<ScheduleAppointment>())
            {
                var template = AppointmentTemplate is DataTemplateSelector selector ? selector.SelectTemplate(appointment, this) : AppointmentTemplate;
                var view = template?.CreateContent() as View ?? new Label { Text = appointment.Subject };
                view.BindingContext = appointment;
                // A tap on an appointment is a tap on its cell, with the appointment in it.
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => TapSlot(appointment.StartTime, appointment)) });
                // Just after the slot it starts in; one of another day goes first.
                var minute = appointment.StartTime.Date == day ? appointment.StartTime.Hour * 60 : settings.StartHour * 60;
                rows.Add((Math.Max(minute, settings.StartHour * 60) + 0.5, view));
            }

            foreach (var row in rows.OrderBy(r => r.Minute))
            {
                Children.Add(row.View);
            }
        }

        private void TapSlot(DateTime time, ScheduleAppointment appointment = null)
        {
            var args = new CellTappedEventArgs(appointment, time);
            if (CellTappedCommand?.CanExecute(args) == true)
            {
                CellTappedCommand.Execute(args);
            }
        }
    }
}
