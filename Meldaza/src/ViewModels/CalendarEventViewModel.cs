/*
 * A Prism view model for a form that creates or edits one calendar event. When the page opens,
 * OnInitializeAsync either loads an existing event through CalendarEventService or fills in
 * defaults for a new note event. Popup pickers then change the dates, times, reminder, recurrence
 * end and color, and other pages hand back changed attachments through navigation parameters. On
 * save, the wall-clock dates are turned into UTC and sent to the service. The shared appointment
 * list passed in by the previous page is patched, and the view model navigates back with
 * ShouldSync. Deleting follows a similar confirm, call the service, go back path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ImTools;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Pages;
using Meldaza.Resx;

namespace Meldaza.ViewModels
{
    public class CalendarEventViewModel : ViewModelBase
    {
        /// <summary>
        /// Keys that the calling page uses for navigation parameters. The values of
        /// EventTypeParameter and StartDateParameter equal the property names, so they are also
        /// used as change-notification names.
        /// </summary>
        public const string EventIdParameter = "EventId";
        public const string EventTypeParameter = "EventType";
        public const string AppointmentEventIdParameter = "AppointmentId";
        public const string StartDateParameter = "StartDate";
        public const string EventsListParameter = "EventsList";

        private string _eventTitle;
        private CalendarType _eventType;
        
        private string _externalCalendarName;
        private DateTimeOffset _startDate;
        private DateTimeOffset _endDate;
        private DateTimeOffset? _recurrenceEndDate;
        private bool _isRecurrent;
        private int _remindMeTime;
        /// <summary>
        /// Assigned a fresh list in every branch of OnInitializeAsync and OnNavigatedToAsync.
        /// OnAttachmentsCommand adds to it in place.
        /// </summary>
        private List<HomeItemDTO> _attachments;
        private string _appointmentImage;
        private bool _readOnlyFlow;
        private ColorItem[] _colors;
        /// <summary>
        /// Null when creating a new event. When editing, it holds the loaded event, whose Id is
        /// reused on update and which is passed to delete.
        /// </summary>
        private CalendarEventDTO _currentCalendarEvent;
        /// <summary>
        /// The appointment collection received from the calling page. Save adds to it or updates an
        /// item in it, so the caller sees the change without reloading.
        /// </summary>
        private ObservableCollection<Models.ExtendedScheduleAppointment> _events;
        /// <summary>
        /// Set when a returning page reports that every attachment was removed, and forwarded as
        /// RefreshCalendar when this page is left by going back.
        /// </summary>
        public bool AllAttachementDeleted;

        public CalendarEventViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Colors must be set before the commands run and before initialization, because both
            // select an entry from it.
            Colors = ColorHelper.GetCalendarEventColors();
            OpenDatePickerCommand = new XCommand(OnOpenDatePickerCommand);
            OpenTimePickerCommand = new XCommand(OnOpenTimePickerCommand);
            CancelCommand = new XCommand(OnCancelCommand);
            ColorTappedCommand = new XCommand<ColorItem>(OnColorTappedCommand);
            AttachmentsCommand = new XCommand(OnAttachmentsCommand);
            SaveCommand = new XCommand(OnSaveCommand);
            DeleteCommand = new XCommand(OnDeleteCommand);
            OpenReminderPopupCommand = new XCommand(OnTimeCommand);
            OpenEndRecurrentEventCommand = new XCommand(OnOpenEndRecurrentEventCommand);
        }

        #region commands

        public ICommand OpenDatePickerCommand { get; }
        public ICommand OpenTimePickerCommand { get; }
        public ICommand ColorTappedCommand { get; }
        public ICommand AttachmentsCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand OpenReminderPopupCommand { get; }
        public ICommand OpenEndRecurrentEventCommand { get; }

        #endregion

        #region properties

        public bool IsEdition => _currentCalendarEvent != null;

        /// <summary>
        /// Color selection is changed on ColorItem objects and not through a setter here, so code
        /// that changes it must raise IsSaveEnabled itself.
        /// </summary>
        public bool IsSaveEnabled =>
            !string.IsNullOrEmpty(EventTitle) &&
            Colors.Any(c => c.IsSelected);

        /// <summary>
        /// Block-out events are read-only no matter which flow opened the page.
        /// </summary>
        public bool IsReadOnly => EventType == CalendarType.BlockOut || _readOnlyFlow;

        public string EventTitle
        {
            get => _eventTitle;
            set => SetProperty(ref _eventTitle, value, nameof(EventTitle), nameof(IsSaveEnabled));
        }

        public bool IsNoteEvent => EventType == CalendarType.NoteEvent;

        public CalendarType EventType
        {
            get => _eventType;
            // Also notifies IsNoteEvent and IsReadOnly, because both are derived from the event
            // type.
            set => SetProperty(ref _eventType, value, EventTypeParameter, nameof(IsNoteEvent), nameof(IsReadOnly));
        }

        public DateTimeOffset StartDate
        {
            get => _startDate;
            set
            {
                if (SetProperty(ref _startDate, value, StartDateParameter))
                {
                    // An existing recurrence end moves along with the start, to 14 days after it.
                    // For example, moving the start to day 3 sets the recurrence end to day 17.
                    // When no recurrence end is set, it stays null.
                    if (RecurrenceEndDate != null)
                    {
                        RecurrenceEndDate = StartDate.AddDays(14);
                    }
                }
            }
        }

        public DateTimeOffset EndDate
        {
            get => _endDate;
            set => SetProperty(ref _endDate, value);
        }

        public string ExternalCalendarName
        {
            get => _externalCalendarName;
            set => SetProperty(ref _externalCalendarName, value);
        }

        public string AppointmentImage
        {
            get => _appointmentImage;
            set => SetProperty(ref _appointmentImage, value);
        }

        public bool IsRecurrent
        {
            get => _isRecurrent;
            set
            {
                // When true is assigned, the field is cleared before SetProperty so that it always
                // counts as a change. This re-runs the default recurrence end every time true is
                // assigned. Assigning false when the field was false raises no change.
                if (value)
                    _isRecurrent = false;
                if (SetProperty(ref _isRecurrent, value) && value == true)
                {
                    if (value)
                    {
                        // Only fills in a default when none exists, so a loaded recurrence end is
                        // kept when IsRecurrent is assigned before it.
                        if(RecurrenceEndDate == null)
                        {
                            RecurrenceEndDate = StartDate.AddDays(14);
                        }
                    }
                }
            }
        }

        public DateTimeOffset? RecurrenceEndDate
        {
            get => _recurrenceEndDate;
            set => SetProperty(ref _recurrenceEndDate, value);
        }

        public int RemindMeTime
        {
            get => _remindMeTime;
            set => SetProperty(ref _remindMeTime, value);
        }

        public List<HomeItemDTO> Attachments
        {
            get => _attachments;
            set => SetProperty(ref _attachments, value, nameof(Attachments), nameof(AttachmentsEmpty));
        }

        /// <summary>
        /// Notified together with Attachments by the setter. When the list is changed in place,
        /// both names are raised by hand.
        /// </summary>
        public bool AttachmentsEmpty => Attachments == null || Attachments.Count == 0;

        public ColorItem[] Colors
        {
            get => _colors;
            set => SetProperty(ref _colors, value);
        }

        public bool ReadOnlyFlow
        {
            get => _readOnlyFlow;
            set => SetProperty(ref _readOnlyFlow, value, nameof(ReadOnlyFlow), nameof(IsReadOnly));
        }

        #endregion

        #region parameters

        /// <summary>
        /// Loads an existing event when an EventId is passed. Otherwise it prepares a new note
        /// event from the StartDate parameter. The read-only flag is applied only if the parameter
        /// is present.
        /// </summary>
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            string eventId = parameters.GetValue<string>(EventIdParameter);
            CalendarType eventType = parameters.GetValue<CalendarType>(EventTypeParameter);
            _events = parameters.GetValue<ObservableCollection<Models.ExtendedScheduleAppointment>>(EventsListParameter);
            if (parameters.TryGetValue<bool>(IsReadOnlyWorkflowParameter, out bool r))
                ReadOnlyFlow = r; 

            if (eventId != null)
            {
                // The event type from the parameters, not the loaded event's type, picks the
                // service lookup and the type-specific branch below.
                CalendarEventDTO @event = await CalendarEventService.GetCalendarEvent(eventId, eventType);
                _currentCalendarEvent = @event;
                EventTitle = @event.Title;
                EventType = @event.Type;
                StartDate = @event.StartDate;
                // The end keeps the start's date and only takes the time of day from the loaded
                // end. For example, a start of 09:00 and an end time of 10:30 give 90 minutes, so
                // the end is 10:30 on the start's day.
                EndDate = @event.StartDate.AddMinutes((@event.EndDate.TimeOfDay - StartDate.TimeOfDay).TotalMinutes);
                RemindMeTime = @event.AlertDelayMinutes;
                // A null result from the service becomes an empty list, so AttachmentsEmpty and
                // the attachment command can rely on a non-null list.
                IEnumerable<HomeItemDTO> a = await CalendarEventService.ListOfHomeItemsForAnEvent(eventId, eventType);
                Attachments = a == null ? new List<HomeItemDTO>() : new List<HomeItemDTO>(a);
                if (eventType == CalendarType.NoteEvent)
                {
                    // IsRecurrent is set first. When it is true and no end exists, its setter
                    // writes a 14-day default, which the next lines then overwrite with the loaded
                    // value.
                    IsRecurrent = @event.IsRecurrentEvent;
                    if (@event.IsRecurrentEvent)
                    {
                        // The recurrence end is taken from the date part of the loaded event's
                        // EndDate, with its time of day dropped.
                        RecurrenceEndDate = new DateTimeOffset(@event.EndDate.Date);
                    }
                    else
                    {
                        RecurrenceEndDate = null;
                    }

                    ExternalCalendarName = @event.ExternalCalendarTitle != null
                        ? string.Format(AppResources.CalendarEventPageExternalCalendar, @event.ExternalCalendarTitle)
                        : null;
                }
                else if (eventType == CalendarType.Appointment)
                {
                    AppointmentImage = await ImageService.GetSmartMarginEventImagePath(@event.Id);
                }
                else if (eventType == CalendarType.BlockOut)
                {
                    ExternalCalendarName = @event.ExternalCalendarTitle != null
                        ? string.Format(AppResources.CalendarEventPageExternalCalendar, @event.ExternalCalendarTitle)
                        : null;
                }

                if (@event.ColorValue.HasValue)
                {
                    // When the stored color is not in the palette, no color is selected and
                    // IsSaveEnabled stays false until the user taps one.
                    ColorItem itemToSelect = Colors.FirstOrDefault(c => c.ColorValue == @event.ColorValue);
                    if (itemToSelect != null)
                    {
                        itemToSelect.IsSelected = true;
                    }
                }
                else
                {
                    Colors.FirstOrDefault().IsSelected = true;
                }
                
                // _currentCalendarEvent and the color selection were changed without setters, so
                // the derived properties are raised here.
                RaisePropertiesChanged(nameof(IsEdition), nameof(IsSaveEnabled));
            }
            else
            {
                EventType = CalendarType.NoteEvent;
                // The DateTime parameter is converted implicitly to DateTimeOffset. For a Local or
                // Unspecified DateTime, this takes the device's local offset.
                StartDate = parameters.GetValue<DateTime>(StartDateParameter);
                // New events default to one hour long with a reminder 10 minutes before the start.
                EndDate = StartDate.AddMinutes(60);
                RemindMeTime = 10;
                Attachments = new List<HomeItemDTO>();

                // The palette entry with color value 0 is preselected for new events, which makes
                // IsSaveEnabled depend only on the title.
                Colors.FirstOrDefault(c => c.ColorValue == 0).IsSelected = true;
            }

            Title = IsEdition ? AppResources.CalendarEventPageEdit : AppResources.CalendarEventPageCreate;
        }

        protected override Task OnNavigatedFromAsync(INavigationParameters parameters)
        {
            // Only when this page is popped does the caller receive RefreshCalendar, and only
            // after a returning page reported that every attachment was deleted.
            if(parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if(AllAttachementDeleted == true)
                {
                    parameters.Add("RefreshCalendar", true);
                }
            }
            return base.OnNavigatedFromAsync(parameters);
        }

        protected override Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("AttachmentsRet"))
                {
                    List<HomeItemDTO> data = parameters.GetValue<List<HomeItemDTO>>("AttachmentsRet");
                    // The returned items are copied into a new list. Adding after the setter has
                    // already fired raises no notification, so both names are raised again
                    // afterwards.
                    Attachments = new List<HomeItemDTO>();
                    foreach (var item in data)
                    {
                        Attachments.Add(item);
                    }
                    RaisePropertiesChanged("Attachments", "AttachmentsEmpty");
                }
                if (parameters.ContainsKey("AllAttachmentDeleted"))
                {
                    AllAttachementDeleted = parameters.GetValue<bool>("AllAttachmentDeleted");
                }
            }
            return base.OnNavigatedToAsync(parameters);
        }
        #endregion

        #region commands

        private async Task OnOpenDatePickerCommand()
        {
            // Only the day is taken from the picker. For example, moving 14:30–15:30 to another
            // day keeps both times, and the end follows the start onto the new day. Seconds are
            // reset to zero.
            DateTime? date = await CalendarDatePickerPopupPage.Show(StartDate.DateTime, PopupNavigationService);
            if (date.HasValue)
            {
                StartDate = new DateTime(date.Value.Year, date.Value.Month, date.Value.Day, StartDate.Hour, StartDate.Minute, 0);
                EndDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, EndDate.Hour, EndDate.Minute, 0);
            }
        }

        private async Task OnOpenEndRecurrentEventCommand()
        {
            DateTime? date;
            // The picker opens on the start date if it is in the future, and on today otherwise.
            if (StartDate.DateTime > DateTime.Now)
            {
                date = await DateSelectionPickerPopupPage.Show(StartDate.DateTime, PopupNavigationService, true);
            }
            else
            {
                date = await DateSelectionPickerPopupPage.Show(DateTime.Now, PopupNavigationService, true);
            }
            if (date.HasValue)
            {
                RecurrenceEndDate = new DateTimeOffset(date.Value);
            }
        }

        private async Task OnTimeCommand()
        {
            // A null result (no choice made) leaves the reminder unchanged.
            int? remindMeTime = await CalendarRemindeMeTimePopupPage.Show(RemindMeTime, PopupNavigationService);
            if (remindMeTime.HasValue)
            {
                RemindMeTime = remindMeTime.Value;
            }
        }

        private async Task OnOpenTimePickerCommand()
        {
            (DateTime? startDate, DateTime? endDate) = await CalendarTimePickerPopupPage.Show(StartDate.DateTime, EndDate.DateTime, !string.IsNullOrEmpty(AppointmentImage), PopupNavigationService);
            // Both times must come back, or nothing changes. Each value keeps its own date and
            // takes only the hour and minute. The offset is set to zero so that
            // ConvertDateToUtcDate can later read the wall-clock value.
            if (startDate.HasValue && endDate.HasValue)
            {
                StartDate = new DateTimeOffset(StartDate.Year, StartDate.Month, StartDate.Day, startDate.Value.Hour, startDate.Value.Minute, 0, TimeSpan.Zero);
                EndDate = new DateTimeOffset(EndDate.Year, EndDate.Month, EndDate.Day, endDate.Value.Hour, endDate.Value.Minute, 0, TimeSpan.Zero);
            }
        }

        private async Task OnAttachmentsCommand()
        {
            // With existing attachments, the attachments page is opened with the same list. With
            // none, the add popup opens directly, but only outside a read-only workflow.
            if (Attachments.Count > 0)
            {
                NavigationParameters navigationParameter = new NavigationParameters
                {
                    { "Attachments", Attachments },
                    {IsReadOnlyWorkflowParameter, IsReadOnlyWorkflow }
                };
                await NavigationService.NavigateAsync("CalendarEventAttachmentsViewModel", navigationParameter);
            }
            else
            {
                if (!IsReadOnlyWorkflow)
                {
                    List<HomeItemDTO> data = await AddAttachmentsPopupPage.Show(new HomeItemDTO[] { }, PopupNavigationService);
                    if (data != null && data.Count > 0)
                    {
                        foreach (var item in data)
                        {
                            // Adds to the existing list through the field, so the change
                            // notifications are raised by hand after the loop.
                            _attachments.Add(item);
                        }
                        RaisePropertiesChanged("Attachments", "AttachmentsEmpty");
                    }
                }
            }
        }

        private void OnColorTappedCommand(ColorItem color)
        {
            // Clears every color before selecting the tapped one, so at most one stays selected.
            Colors.ForEach(x => x.IsSelected = false);
            color.IsSelected = true;
            RaisePropertiesChanged(nameof(IsSaveEnabled));
        }

        private async Task OnDeleteCommand()
        {
            bool confirmation = await ConfirmationPopupPage.Show(AppResources.PopupConfirmationDeleteEventMessage, AppResources.PopupConfirmationDeleteEventYes, AppResources.PopupConfirmationDeleteEventNo, PopupNavigationService);

            if (confirmation)
            {
                // Runs only after the user confirms. ShouldSync tells the previous page to sync
                // after the deletion.
                await CalendarEventService.DeleteAsync(_currentCalendarEvent);
                await NavigationService.GoBackAsync(new NavigationParameters { { "ShouldSync", true } });
            }
        }

        // Because calendar save DateTime as UTC and CalendarTimePicker choose
        // a timebased on the CultureInfo on the phone, we need to EDIT the Offset
        // but we don EDIT the DateTime, because the offset will adjust the DateTime
        // part, in this way UTC part will rely on the real time choose by the user independent
        // of the Culture on the phone.
        private DateTimeOffset ConvertDateToUtcDate(DateTimeOffset dateTimeOffset)
        {
            // Keeps the wall-clock value and swaps in the device's local offset for that instant,
            // then converts to UTC. For example, 14:30 +00:00 on a device at +02:00 becomes 14:30
            // +02:00, which is 12:30 UTC.
            TimeSpan localOffset = dateTimeOffset.ToLocalTime().Offset;
            DateTimeOffset localTime = new DateTimeOffset(dateTimeOffset.DateTime, localOffset);
            return localTime.ToOffset(TimeSpan.Zero);
        }

        private async Task OnSaveCommand()
        {
            DateTimeOffset startDateUtc = ConvertDateToUtcDate(StartDate);
            DateTimeOffset endDateUtc = ConvertDateToUtcDate(EndDate);
            // A null recurrence end is passed through as null, and only a present value is
            // converted.
            DateTimeOffset? recurrentEndUtc = RecurrenceEndDate.HasValue ? ConvertDateToUtcDate(RecurrenceEndDate.Value) : RecurrenceEndDate;
            CalendarEventDTO ev = new CalendarEventDTO
            {
                Title = EventTitle,
                Type = EventType,
                StartDate = startDateUtc,
                EndDate = endDateUtc,
                AlertDelayMinutes = RemindMeTime,
                // The form's events remind RemindMeTime minutes before they start
                IsNotified = true,
                ColorValue = Colors.FirstOrDefault(x => x.IsSelected)?.ColorValue,
                AppointmentImage = AppointmentImage,
                IsRecurrentEvent = IsRecurrent,
                RecurrentEndDate = recurrentEndUtc,
                Attachments = Attachments
            };

            if (IsEdition)
            {
                // Edits need an extra confirmation from the warning popup. Declining returns
                // before anything is sent or changed.
                bool result = await WarningPopupPage.Show(PopupNavigationService, false);
                if (!result)
                {
                    return;
                }
                ev.Id = _currentCalendarEvent.Id;
                await CalendarEventService.UpdateAsync(ev);
                // Only an appointment in the shared list with the same Id is refreshed. If none
                // matches, only the service is updated.
                Models.ExtendedScheduleAppointment item = _events.FirstOrDefault(i => i.Id == ev.Id);
                if (item != null)
                {
                    item.RefreshAppointmentData(ev);
                }

                // Raises a change notification under the name ReloadViewModel, which is not a
                // property of this class.
                RaisePropertiesChanged("ReloadViewModel");
            }
            else
            {
                await CalendarEventService.CreateAsync(ev);
                Models.ExtendedScheduleAppointment appointment = new Models.ExtendedScheduleAppointment(ev);
                // The new appointment is built from the DTO sent to CreateAsync and added to the
                // caller's collection.
                _events.Add(appointment);
                RaisePropertiesChanged("ReloadViewModel");
            }

            // Both edit and create return with ShouldSync, as delete does.
            await NavigationService.GoBackAsync(new NavigationParameters { { "ShouldSync", true } });
        }

        private async Task OnCancelCommand()
        {
            // Goes back with no parameters, so the previous page gets neither ShouldSync nor
            // RefreshCalendar from a cancel.
            await NavigationService.GoBackAsync();
        }

        #endregion
    }
}
