using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Domain.Plateform;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Calendar;
using mobile_handler.Domain.Platform.Handlers;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;

namespace main_shared.Aggregations
{
    /// <summary>
    /// Builds the calendar events of the app. A note event is the app's own event; an appointment
    /// drawn on a diary page and an event of the device calendar get one too (IsAnAppointment, or
    /// MobilelEventId set) to hold their title, reminder and attached items.
    /// </summary>
    public class CalendarEventAggregation : ICalendarEventAggregation
    {
        /// <summary>
        /// Services are resolved from the container on each call rather than held.
        /// </summary>
        private readonly IContainer _containerService;

        public CalendarEventAggregation(IContainer containerService)
        {
            _containerService = containerService;
        }

        public async Task<bool> IsAnyCalendarEventToLink()
        {
            // Only the first item of each list is asked for, since only existence matters.
            var noteEvents = _containerService.Resolve<INoteEventService>().ListOrderedByCreationDate(0, 1);
            var appointments = _containerService.Resolve<IAppointmentService>().ListOrderedByCreationDate(0, 1);
            return await Task.FromResult((noteEvents != null && noteEvents.Any()) || (appointments != null && appointments.Any()));
        }

        /// <summary>
        /// The device calendar chosen in the settings, or null while calendar sync is off.
        /// </summary>
        public async Task<string> GetMobileCalendarId()
        {
            var settings = _containerService.Resolve<ISettingsPlatformService>();
            // A setting that is missing reads as not true, so sync counts as off.
            if (await settings.GetPropertyToBoolAsync("$B_SyncCalendarActive") != true)
            {
                return null;
            }
            var calendarId = await settings.GetPropertyToStringAsync("$S_ExternalCalendarId");
            // An empty id is treated as no calendar.
            return string.IsNullOrEmpty(calendarId) ? null : calendarId;
        }

        public async Task<IEnumerable<CalendarEventDTO>> ListExternalEvent(IEnumerable<ExternalEventDTO> listEvent, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var calendarTitle = await _containerService.Resolve<ISettingsPlatformService>().GetPropertyToStringAsync("$S_ExternalCalendarName");
            List<CalendarEventDTO> result = new List<CalendarEventDTO>();
            // This is the overlap test: an event that starts by the range end and ends by the
            // range start is kept. For a range from 10:00 to 12:00, an event from 9:00 to 10:00 is
            // kept.
            foreach (var item in listEvent.Where(p => p.StartDate <= endDate && p.EndDate >= startDate))
            {
                // Each item finds its mirror by scanning every note event.
                result.Add(_MapExternal(item.MobileEventId, item.Title, item.StartDate, item.EndDate, calendarTitle, _GetMirrorOfExternalEvent(item.MobileEventId)));
            }
            return result;
        }

        public async Task<IEnumerable<CalendarEventDTO>> ListAppointementEvent(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            // Every appointment is loaded and then filtered. Deleted ones, with DeletedDate set,
            // never appear.
            var appointments = _containerService.Resolve<IAppointmentService>().ListOrderedByCreationDate(0, int.MaxValue)
                .Where(p => p.DeletedDate == null && p.StartDate <= endDate && p.EndDate >= startDate);
            List<CalendarEventDTO> result = new List<CalendarEventDTO>();
            foreach (var appointment in appointments)
            {
                result.Add(await _MapAppointment(appointment));
            }
            return result;
        }

        /// <summary>
        /// Each page reminder in the range becomes an event whose ReminderItem is the page.
        /// </summary>
        public async Task<IEnumerable<CalendarEventDTO>> ListAlertEvent(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var reminderService = _containerService.Resolve<ISharedReminderService>();
            List<CalendarEventDTO> result = new List<CalendarEventDTO>();
            foreach (var alert in _containerService.Resolve<IAlertService>().ListNotOrderedInDateRange(startDate, endDate))
            {
                // HomeItemId stays null when the page type is not listed below or no reminder page
                // is found.
                HomeItemDTO item = new HomeItemDTO() { Title = alert.Title, ReminderDate = alert.AlarmDate };
                switch (alert.PageType)
                {
                    case PageTypeDef.NotePage:
                        item.HomeTypeDef = HomeItemType.NotePage;
                        item.HomeItemId = reminderService.GetReminderNotePage(alert.Id)?.Id;
                        break;
                    case PageTypeDef.CardPage:
                        item.HomeTypeDef = HomeItemType.CardPage;
                        item.HomeItemId = reminderService.GetReminderCardPage(alert.Id)?.Id;
                        break;
                    case PageTypeDef.CalendarPage:
                        item.HomeTypeDef = HomeItemType.CalendarPage;
                        item.HomeItemId = reminderService.GetReminderCalendarPage(alert.Id)?.Id;
                        break;
                    case PageTypeDef.MemoPage:
                        item.HomeTypeDef = HomeItemType.MemoPage;
                        item.HomeItemId = reminderService.GetReminderMemoPage(alert.Id)?.Id;
                        break;
                    case PageTypeDef.FlashCardFolder:
                        item.HomeTypeDef = HomeItemType.FlashCardFolder;
                        item.HomeItemId = reminderService.GetReminderFlashCardFolder(alert.Id)?.Id;
                        break;
                }
                // Alert events have no length, since both dates are AlarmDate, and they are always
                // marked notified.
                result.Add(new CalendarEventDTO()
                {
                    Id = alert.Id,
                    Type = CalendarType.Alert,
                    Title = alert.Title,
                    StartDate = alert.AlarmDate,
                    EndDate = alert.AlarmDate,
                    AlertDelayMinutes = alert.AlertDelayMinutes,
                    IsNotified = true,
                    ReminderItem = item
                });
            }
            return await Task.FromResult(result);
        }

        public async Task<IEnumerable<CalendarEventDTO>> ListNoteEvent(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            // A recurrent event comes back every day from its start to the day its recurrence ends
            // (kept in its end date), so it is in the range while any of its days is.
            var noteEvents = _containerService.Resolve<INoteEventService>().ListNotOrderedInDateRange(DateTimeOffset.MinValue, DateTimeOffset.MaxValue, true, false)
                .Where(p => p.StartDate <= endDate && (p.IsRecurrentEvent ? p.EndDate >= startDate : p.StartDate >= startDate));
            return await Task.FromResult(noteEvents.SelectMany(p => _ListOccurrences(p, startDate, endDate)).ToList());
        }

        /// <summary>
        /// A recurrent event gives one event a day of the range, at its times and under its id; any
        /// other event, itself.
        /// </summary>
        private IEnumerable<CalendarEventDTO> _ListOccurrences(NoteEvent noteEvent, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var calendarEvent = _MapNoteEvent(noteEvent);
            if (!noteEvent.IsRecurrentEvent)
            {
                return new[] { calendarEvent };
            }

            var occurrences = new List<CalendarEventDTO>();
            // The length uses times of day only. A start at 09:00 and a recurrence end day at
            // 10:30 give 1:30 per occurrence.
            var length = noteEvent.EndDate.TimeOfDay - noteEvent.StartDate.TimeOfDay;
            // The loop steps a day at a time from the event's own start, so every occurrence keeps
            // the start time. It stops at the recurrence end day or after the range end. With a
            // start on day 1 at 09:00, an end on day 5 at 10:30 and a range of days 3 to 4, the
            // occurrences are days 3 and 4, from 09:00 to 10:30.
            for (var day = noteEvent.StartDate; day.Date <= noteEvent.EndDate.Date && day <= endDate; day = day.AddDays(1))
            {
                // Full times are compared, so an occurrence on the range's first day but before
                // its start time is left out.
                if (day >= startDate)
                {
                    // Occurrences are clones of one mapping, so _HasAttachments runs once per
                    // event, not once per day.
                    var occurrence = calendarEvent.Clone();
                    occurrence.StartDate = day;
                    occurrence.EndDate = day + length;
                    occurrences.Add(occurrence);
                }
            }
            return occurrences;
        }

        /// <summary>
        /// Read from its stored mirror, else looked up in the device calendar a year around today.
        /// </summary>
        public async Task<CalendarEventDTO> GetExternalEvent(string calendarEventId, CalendarType type)
        {
            var calendarTitle = await _containerService.Resolve<ISettingsPlatformService>().GetPropertyToStringAsync("$S_ExternalCalendarName");
            var mirror = _GetMirrorOfExternalEvent(calendarEventId);
            if (mirror != null)
            {
                return _MapExternal(calendarEventId, mirror.Title, mirror.StartDate, mirror.EndDate, calendarTitle, mirror);
            }
            // With no mirror and sync off, the result is null.
            var mobileCalendar = await GetMobileCalendarId();
            if (mobileCalendar == null)
            {
                return null;
            }
            // Events more than a year from now, in either direction, are not found and give null.
            var events = await _containerService.Resolve<IMobilePlatformHandler>().ImportExternalEvents(mobileCalendar, DateTimeOffset.Now.AddYears(-1), DateTimeOffset.Now.AddYears(1));
            var found = events?.FirstOrDefault(p => p.MobileEventId == calendarEventId);
            return found == null ? null : _MapExternal(found.MobileEventId, found.Title, found.StartDate, found.EndDate, calendarTitle, null);
        }

        public async Task<CalendarEventDTO> GetAppointmentEvent(string calendarEventId, CalendarType type)
        {
            var appointment = await _containerService.Resolve<IAppointmentService>().GetByIdAsync(calendarEventId);
            return appointment == null ? null : await _MapAppointment(appointment);
        }

        public async Task<CalendarEventDTO> GetNoteEvent(string calendarEventId, CalendarType type)
        {
            var noteEvent = await _containerService.Resolve<INoteEventService>().GetByIdAsync(calendarEventId);
            return noteEvent == null ? null : _MapNoteEvent(noteEvent);
        }

        /// <summary>
        /// The device calendar is only read, so the app's side of the event (reminder, colour) is
        /// kept in its mirror note event.
        /// </summary>
        public async Task<bool> UpdateMobileExternalEvent(CalendarEventDTO calendarEvent)
        {
            var mirror = _GetMirrorOfExternalEvent(calendarEvent.Id);
            if (mirror == null)
            {
                // The first edit creates the mirror. It is linked only if calendarEvent.Type is
                // EventExternal, otherwise the next edit creates another one.
                return (await CreateNoteEvent(calendarEvent)) != null;
            }
            _CopyToNoteEvent(calendarEvent, mirror);
            return (await _containerService.Resolve<INoteEventService>().UpdateAsync(mirror.Id, mirror)) != null;
        }

        public async Task<bool> UpdateAppointmentEvent(CalendarEventDTO calendarEvent)
        {
            var appointmentService = _containerService.Resolve<IAppointmentService>();
            var appointment = await appointmentService.GetByIdAsync(calendarEvent.Id);
            if (appointment == null)
            {
                return false;
            }
            // The appointment is saved first, and if that fails its note event is left as it was.
            appointment.StartDate = calendarEvent.StartDate;
            appointment.EndDate = calendarEvent.EndDate;
            appointment.ColorValue = calendarEvent.ColorValue;
            appointment.AlertDelayMinutes = calendarEvent.AlertDelayMinutes;
            if (await appointmentService.UpdateAsync(appointment.Id, appointment) == null)
            {
                return false;
            }
            // The lookup goes by Type, so calendarEvent.Type must be Appointment to reach this
            // appointment's note event.
            var noteEvent = await GetNoteEvent(calendarEvent);
            if (noteEvent == null)
            {
                return (await CreateNoteEvent(calendarEvent)) != null;
            }
            _CopyToNoteEvent(calendarEvent, noteEvent);
            return (await _containerService.Resolve<INoteEventService>().UpdateAsync(noteEvent.Id, noteEvent)) != null;
        }

        public async Task<bool> UpdateNoteEvent(CalendarEventDTO calendarEvent)
        {
            var noteEventService = _containerService.Resolve<INoteEventService>();
            var noteEvent = await noteEventService.GetByIdAsync(calendarEvent.Id);
            if (noteEvent == null)
            {
                return false;
            }
            _CopyToNoteEvent(calendarEvent, noteEvent);
            return (await noteEventService.UpdateAsync(noteEvent.Id, noteEvent)) != null;
        }

        public async Task<NoteEvent> CreateNoteEvent(CalendarEventDTO calendarEvent)
        {
            // Each call adds a new record under a new GUID. The kind flags come from Type, and
            // only an EventExternal also stores the device event id and the current calendar,
            // which is null while sync is off.
            NoteEvent noteEvent = new NoteEvent()
            {
                Id = Guid.NewGuid().ToString(),
                CreationDate = DateTimeOffset.Now,
                LastUpdatedDate = DateTimeOffset.Now,
                IsUserEvent = calendarEvent.Type == CalendarType.NoteEvent,
                IsAnAppointment = calendarEvent.Type == CalendarType.Appointment
            };
            _CopyToNoteEvent(calendarEvent, noteEvent);
            if (calendarEvent.Type == CalendarType.EventExternal)
            {
                noteEvent.MobilelEventId = calendarEvent.Id;
                noteEvent.MobileCalendarId = await GetMobileCalendarId();
            }
            // A null result means nothing was stored, and the appointment is then left unlinked.
            noteEvent = await _containerService.Resolve<INoteEventService>().AddAsync(noteEvent);

            if (noteEvent != null && calendarEvent.Type == CalendarType.Appointment)
            {
                var appointmentService = _containerService.Resolve<IAppointmentService>();
                var appointment = await appointmentService.GetByIdAsync(calendarEvent.Id);
                if (appointment != null)
                {
                    appointment.NoteEventId = noteEvent.Id;
                    // The result is not checked. If this update fails, the note event stays
                    // unlinked and the next edit creates another one.
                    await appointmentService.UpdateAsync(appointment.Id, appointment);
                }
            }
            return noteEvent;
        }

        /// <summary>
        /// The note event of any kind of event: itself, the one of an appointment, or the mirror of
        /// a device event. Null when there is none yet.
        /// </summary>
        public async Task<NoteEvent> GetNoteEvent(CalendarEventDTO calendarEvent)
        {
            // A null or empty id returns null with no lookup.
            if (calendarEvent == null || string.IsNullOrEmpty(calendarEvent.Id))
            {
                return null;
            }
            var noteEventService = _containerService.Resolve<INoteEventService>();
            switch (calendarEvent.Type)
            {
                case CalendarType.NoteEvent:
                    return await noteEventService.GetByIdAsync(calendarEvent.Id);
                case CalendarType.Appointment:
                    var appointment = await _containerService.Resolve<IAppointmentService>().GetByIdAsync(calendarEvent.Id);
                    // A missing or unlinked appointment gives null.
                    return string.IsNullOrEmpty(appointment?.NoteEventId) ? null : await noteEventService.GetByIdAsync(appointment.NoteEventId);
                case CalendarType.EventExternal:
                    return _GetMirrorOfExternalEvent(calendarEvent.Id);
                default:
                    return null;
            }
        }

        public async Task<bool> RemoveNoteEvent(CalendarEventDTO calendarEvent)
        {
            var noteEvent = await GetNoteEvent(calendarEvent);
            if (noteEvent == null)
            {
                return false;
            }
            return (await _containerService.Resolve<INoteEventService>().DeleteAsync(noteEvent.Id)) != null;
        }

        private NoteEvent _GetMirrorOfExternalEvent(string mobileEventId)
        {
            // Every note event is loaded. If several carry the same device id, the first in
            // creation-date order is used.
            return _containerService.Resolve<INoteEventService>().ListOrderedByCreationDate(0, int.MaxValue)
                .FirstOrDefault(p => p.MobilelEventId == mobileEventId);
        }

        private void _CopyToNoteEvent(CalendarEventDTO calendarEvent, NoteEvent noteEvent)
        {
            noteEvent.Title = calendarEvent.Title;
            noteEvent.StartDate = calendarEvent.StartDate;
            // A recurrent event keeps the day its recurrence ends in EndDate, at the end time of
            // each occurrence: the event form reads the recurrence end from there.
            noteEvent.EndDate = calendarEvent.IsRecurrentEvent && calendarEvent.RecurrentEndDate.HasValue
                ? new DateTimeOffset(calendarEvent.RecurrentEndDate.Value.UtcDateTime.Date + calendarEvent.EndDate.UtcDateTime.TimeOfDay, TimeSpan.Zero)
                : calendarEvent.EndDate;
            noteEvent.ColorValue = calendarEvent.ColorValue;
            noteEvent.AlertDelayMinutes = calendarEvent.AlertDelayMinutes;
            noteEvent.IsNotified = calendarEvent.IsNotified;
            // Kind flags and device ids are not touched here, so an update keeps the record's
            // links.
            noteEvent.IsRecurrentEvent = calendarEvent.IsRecurrentEvent;
        }

        /// <summary>
        /// True when a note, card, flash card or folder is linked to the note event.
        /// </summary>
        private bool _HasAttachments(string noteEventId)
        {
            // Appointments and device events with no note event yet skip all six queries.
            if (string.IsNullOrEmpty(noteEventId))
            {
                return false;
            }
            // The || operator stops at the first service that finds a linked item.
            return _containerService.Resolve<INoteService>().ListNotOrderedByNoteEvent(noteEventId).Any()
                || _containerService.Resolve<ICardService>().ListNotOrderedByNoteEvent(noteEventId).Any()
                || _containerService.Resolve<IFlashCardService>().ListNotOrderedByNoteEvent(noteEventId).Any()
                || _containerService.Resolve<INoteFolderService>().ListNotOrderedByNoteEvent(noteEventId).Any()
                || _containerService.Resolve<ICardFolderService>().ListNotOrderedByNoteEvent(noteEventId).Any()
                || _containerService.Resolve<IFlashCardFolderService>().ListNotOrderedByNoteEvent(noteEventId).Any();
        }

        private CalendarEventDTO _MapNoteEvent(NoteEvent noteEvent)
        {
            return new CalendarEventDTO()
            {
                Id = noteEvent.Id,
                Type = CalendarType.NoteEvent,
                Title = noteEvent.Title,
                StartDate = noteEvent.StartDate,
                EndDate = noteEvent.EndDate,
                ColorValue = noteEvent.ColorValue,
                AlertDelayMinutes = noteEvent.AlertDelayMinutes,
                IsNotified = noteEvent.IsNotified,
                IsRecurrentEvent = noteEvent.IsRecurrentEvent,
                HasAttachments = _HasAttachments(noteEvent.Id)
            };
        }

        private async Task<CalendarEventDTO> _MapAppointment(Appointment appointment)
        {
            // An appointment's title, notification and recurrence come from its note event. With
            // none, the title is null and both flags are false.
            NoteEvent noteEvent = string.IsNullOrEmpty(appointment.NoteEventId) ? null : await _containerService.Resolve<INoteEventService>().GetByIdAsync(appointment.NoteEventId);
            return new CalendarEventDTO()
            {
                Id = appointment.Id,
                Type = CalendarType.Appointment,
                Title = noteEvent?.Title,
                StartDate = appointment.StartDate,
                EndDate = appointment.EndDate,
                ColorValue = appointment.ColorValue,
                AlertDelayMinutes = appointment.AlertDelayMinutes,
                IsNotified = noteEvent?.IsNotified ?? false,
                IsRecurrentEvent = noteEvent?.IsRecurrentEvent ?? false,
                HasAttachments = _HasAttachments(noteEvent?.Id)
            };
        }

        /// <summary>
        /// With no mirror, a device event has no colour, a delay of 0, both flags false, and no
        /// attachments.
        /// </summary>
        private CalendarEventDTO _MapExternal(string id, string title, DateTimeOffset start, DateTimeOffset end, string calendarTitle, NoteEvent mirror)
        {
            return new CalendarEventDTO()
            {
                Id = id,
                Type = CalendarType.EventExternal,
                Title = title,
                StartDate = start,
                EndDate = end,
                ExternalCalendarTitle = calendarTitle,
                ColorValue = mirror?.ColorValue,
                AlertDelayMinutes = mirror?.AlertDelayMinutes ?? 0,
                IsNotified = mirror?.IsNotified ?? false,
                IsRecurrentEvent = mirror?.IsRecurrentEvent ?? false,
                HasAttachments = _HasAttachments(mirror?.Id)
            };
        }
    }
}
