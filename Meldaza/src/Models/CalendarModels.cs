using System;
using System.ComponentModel;
using System.Windows.Input;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Helpers;
using Prism.Mvvm;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfSchedule.XForms;

namespace Meldaza.Models
{
    /// <summary>
    /// An event of the day schedule, with what the event templates show of it (attachments,
    /// external calendar, the reminder's item, how many events overlap it) and its commands.
    /// </summary>
    public class ExtendedScheduleAppointment : ScheduleAppointment, INotifyPropertyChanged
    {
        private int _concurrenceLevel;

        public ExtendedScheduleAppointment()
        {
        }

        public ExtendedScheduleAppointment(CalendarEventDTO calendarEvent)
        {
            RefreshAppointmentData(calendarEvent);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }

        public DateTime EndRecurrenceDate { get; set; }

        public CalendarType Type { get; set; }

        public bool HasAttachments { get; set; }

        public string UserImage { get; set; }

        public string ExternalCalendarName { get; set; }

        public HomeItemDTO ReminderItem { get; set; }

        public int ConcurrenceLevel
        {
            get => _concurrenceLevel;
            set
            {
                _concurrenceLevel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConcurrenceLevel)));
            }
        }

        public ICommand OptionsCommand { get; set; }

        public ICommand OnCellTappedCommand { get; set; }

        public Action RemoveFromParent { get; set; }

        /// <summary>
        /// Takes the event's values again (after it was edited), as the schedule's conversion does.
        /// </summary>
        public void RefreshAppointmentData(CalendarEventDTO e)
        {
            Id = e.Id;
            StartTime = e.StartDate.DateTime;
            EndTime = e.StartDate.DateTime.AddMinutes(e.EndDate.TimeOfDay.TotalMinutes - e.StartDate.TimeOfDay.TotalMinutes);
            EndRecurrenceDate = e.EndDate.Date;
            Subject = e.Title;
            Color = ColorHelper.GetEventColor(e.ColorValue);
            Type = e.Type;
            HasAttachments = e.HasAttachments;
            ExternalCalendarName = e.ExternalCalendarTitle;
            ReminderItem = e.ReminderItem;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }

    /// <summary>
    /// A dot of the month calendar: a calendar event, or a diary page of that day.
    /// </summary>
    public class CalendarInlineEventWithId : CalendarInlineEvent
    {
        public bool IsDairyPageEvent { get; set; }

        public string EventId { get; set; }

        public CalendarEventDTO CalendarEvent { get; set; }

        public CalendarType Type { get; set; }

        public bool HasAttachments { get; set; }

        public string ExternalCalendarName { get; set; }

        public HomeItemDTO ReminderItem { get; set; }
    }

    /// <summary>
    /// An event of the day that a note or card can be linked to, ticked or not; a change of the
    /// tick is told to the list.
    /// </summary>
    public class SelectableEvent : BindableBase
    {
        private readonly Action<SelectableEvent> _selectionChanged;
        private bool _isSelected;

        public SelectableEvent(CalendarInlineEventWithId calendarEvent, bool isSelected, Action<SelectableEvent> selectionChanged)
        {
            Event = calendarEvent;
            _isSelected = isSelected;
            _selectionChanged = selectionChanged;
        }

        public CalendarInlineEventWithId Event { get; }

        public CalendarEventDTO EventObject => Event.CalendarEvent;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    _selectionChanged?.Invoke(this);
                }
            }
        }
    }
}

namespace Meldaza.Models
{
    /// <summary>
    /// A day of the date pickers: the text shown and the date it stands for. Two are equal when
    /// their dates are, so a picker finds the day it is given among its own.
    /// </summary>
    public class PickerDisplayDate
    {
        public PickerDisplayDate(string display, DateTime date)
        {
            Display = display;
            Date = date;
        }

        public string Display { get; }

        public DateTime Date { get; }

        public override bool Equals(object obj) => obj is PickerDisplayDate other && other.Date == Date;

        public override int GetHashCode() => Date.GetHashCode();

        public override string ToString() => Display;
    }
}
