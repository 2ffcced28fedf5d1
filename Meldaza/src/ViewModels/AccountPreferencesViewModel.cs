/*
 * Shows the account preferences from ProfileService and writes each change back to it.
 * OnInitializeAsync loads everything first: it turns the stored reminder-day mask into seven
 * DayItem rows, then reads User, the toggles, the reminder time and the current calendar. The
 * toggle setters save only once _initialized is true. Sync calendar and scan reminder save through
 * ExecuteBlocking, the classification and geolocation flags are assigned directly, and every
 * toggle except geolocation also sends analytics. Calendar and ReminderTime change only through
 * their commands, which pick a value in a dialog and store it before the property changes.
 */
using main_shared.ModelsDTO.Calendar;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Meldaza.Helpers;
using Meldaza.Helpers.Services;
using Meldaza.Models;
using Meldaza.Resx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Meldaza.ViewModels
{
    public partial class AccountPreferencesViewModel : ViewModelBase
    {
        /// <summary>
        /// Navigation key. If it is present on return to this page, User and the Evernote flag are
        /// reloaded.
        /// </summary>
        public const string EvernoteChangeParam = "EvernoteChange";
        /// <summary>
        /// The raw reminder-day mask, read once from ProfileService.RemindMeToScanDays at
        /// initialization.
        /// </summary>
        private int _initalDays;
        /// <summary>
        /// Seven names in bit order, so index i here, in DayValues and in the mask all refer to the
        /// same weekday.
        /// </summary>
        private readonly string[] _days = new[]
        {
            AppResources.AccountPreferencesPageSunday,
            AppResources.AccountPreferencesPageMonday,
            AppResources.AccountPreferencesPageTuesday,
            AppResources.AccountPreferencesPageWensday,
            AppResources.AccountPreferencesPageThursday,
            AppResources.AccountPreferencesPageFriday,
            AppResources.AccountPreferencesPageSaturday
        };
        /// <summary>
        /// Set only at the end of OnInitializeAsync. Until then the classification and geolocation
        /// setters only store the value; they neither persist it nor send analytics.
        /// </summary>
        private bool _initialized;
        private bool _syncCalendar;
        private ExternalCalendarDTO _calendar;
        private bool _scanReminderEnabled;
        private bool _evernoteAvailable;
        private bool _isNotesAutoClassified;
        private bool _isCardsAutoClassified;
        private bool _isFlashcardsAutoClassified;
        private bool _geolocalization;
        private UserProfileViewModel _user;
        private ObservableCollection<DayItem> _dayValues;
        private TimeSpan _reminderTime;

        public AccountPreferencesViewModel(INavigationService navigationService) : base(navigationService, null)
        {
            // Created empty so the view can bind before OnInitializeAsync adds the seven rows.
            DayValues = new ObservableCollection<DayItem>();
            SelectItemCommand = new XCommand<DayItem>(OnSelectItemCommand);
            SelectCalendarCommand = new XCommand(OnSelectCalendarCommand);
            SelectReminderTime = new XCommand(OnSelectReminderTime);
            EvernoteCommand = new XCommand(OnEvernoteCommand);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            _initalDays = ProfileService.RemindMeToScanDays;
            // Each weekday is one bit, in _days order: bit 0 is Sunday and bit 6 is Saturday.
            // BitArray reads the int from its lowest bit, so 5 (binary 101) selects Sunday and
            // Tuesday.
            var bits = new BitArray(new[] { _initalDays });
            // Only bits 0 to 6 are read, so any higher bits in the stored int have no row.
            for (var i = 0; i < _days.Length; i++)
            {
                DayValues.Add(new DayItem
                {
                    Name = _days[i],
                    Selected = bits[i]
                });
            }

            User = await UserProfileViewModel.Create(ProfileService, AuthService, BackUpEmailService, ImageService, false);
            SyncCalendar = ProfileService.SyncCalendarEnabled;
            ScanReminderEnabled = ProfileService.RemindMeToScanEnabled;
            IsNotesAutoClassified = ProfileService.NotesClassificationEnabled;
            IsFlashcardsAutoClassified = ProfileService.FlashcardsClassificationEnabled;
            IsCardsAutoClassified = ProfileService.CardsClassificationEnabled;
            Geolocalization = ProfileService.GeoLocalisationEnabled;
            ReminderTime = ProfileService.RemindMeToScanHourMinutes;
            EvernoteAvailable = ProfileService.EvernoteEnabled;
            Calendar = await ProfileService.GetCurrentExternalCalendar();
            // Must stay last so the values loaded above are not written back to ProfileService.
            _initialized = true;
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(EvernoteChangeParam))
            {
                User = await UserProfileViewModel.Create(ProfileService, AuthService, BackUpEmailService, ImageService, false);
                EvernoteAvailable = ProfileService.EvernoteEnabled;
            }
            await base.OnNavigatedToAsync(parameters);
        }

        public ICommand SelectItemCommand { get; }
        public ICommand SelectCalendarCommand { get; }
        public ICommand SelectReminderTime { get; }
        public ICommand EvernoteCommand { get; }

        public UserProfileViewModel User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        public ObservableCollection<DayItem> DayValues
        {
            get => _dayValues;
            set => SetProperty(ref _dayValues, value);
        }

        public bool SyncCalendar
        {
            get => _syncCalendar;
            set
            {
                if (SetProperty(ref _syncCalendar, value) && _initialized)
                {
                    // The save is started but not awaited, so SendAnalytics runs at once without
                    // waiting for its outcome.
                    ExecuteBlocking(() => ProfileService.SetSyncCalendarEnabled(value)).Forget();
                    SendAnalytics();
                }
            }
        }

        public ExternalCalendarDTO Calendar
        {
            get => _calendar;
            // Only stores the value for display; OnSelectCalendarCommand updates the service
            // before setting it.
            set => SetProperty(ref _calendar, value);
        }

        public bool ScanReminderEnabled
        {
            get => _scanReminderEnabled;
            set
            {
                // Same pattern as SyncCalendar: the save is not awaited and is skipped while the
                // page is still loading.
                if (SetProperty(ref _scanReminderEnabled, value) && _initialized)
                {
                    ExecuteBlocking(() => ProfileService.SetRemindMeToScanEnabled(value)).Forget();
                    SendAnalytics();
                }
            }
        }

        public bool EvernoteAvailable
        {
            get => _evernoteAvailable;
            // Also raises User, so views bound through User re-read it when availability changes.
            set => SetProperty(ref _evernoteAvailable, value, nameof(EvernoteAvailable), nameof(User));
        }

        public bool IsNotesAutoClassified
        {
            get => _isNotesAutoClassified;
            set
            {
                // SetProperty returns false for an unchanged value, so setting the same value
                // again saves nothing and sends no analytics.
                if (SetProperty(ref _isNotesAutoClassified, value) && _initialized)
                {
                    // A plain property assignment on the service, unlike the ExecuteBlocking saves
                    // of SyncCalendar and ScanReminderEnabled.
                    ProfileService.NotesClassificationEnabled = value;
                    SendAnalytics();
                }
            }
        }

        public bool IsCardsAutoClassified
        {
            get => _isCardsAutoClassified;
            set
            {
                if (SetProperty(ref _isCardsAutoClassified, value) && _initialized)
                {
                    ProfileService.CardsClassificationEnabled = value;
                    SendAnalytics();
                }
            }
        }

        public bool IsFlashcardsAutoClassified
        {
            get => _isFlashcardsAutoClassified;
            set
            {
                if (SetProperty(ref _isFlashcardsAutoClassified, value) && _initialized)
                {
                    ProfileService.FlashcardsClassificationEnabled = value;
                    SendAnalytics();
                }
            }
        }

        public bool Geolocalization
        {
            get => _geolocalization;
            set
            {
                if (SetProperty(ref _geolocalization, value) && _initialized)
                {
                    // Saved like the classification flags but sends no analytics, because
                    // SendAnalytics does not report this flag.
                    ProfileService.GeoLocalisationEnabled = value;
                }
            }
        }

        public TimeSpan ReminderTime
        {
            get => _reminderTime;
            // Does not save; OnSelectReminderTime stores the time first and then assigns it here.
            set => SetProperty(ref _reminderTime, value);
        }

        /// <summary>
        /// Offers the device's calendars plus a disconnect entry (no calendar id). Picking a
        /// calendar makes it the one events go to; the disconnect entry clears it.
        /// </summary>
        private async Task OnSelectCalendarCommand()
        {
            // If the list cannot be loaded, the command ends silently and no picker is shown.
            var calendars = await ExecuteBlocking(() => ProfileService.ListOfExternalCalendars());
            if (!calendars.Succeeded)
            {
                return;
            }
            var disconnectedItem = new ExternalCalendarDTO
            {
                Title = AppResources.AccountOptionsPageCalendarDisconnect
            };
            // A null result still gives a picker with just the disconnect entry, which is always
            // last.
            var values = (calendars.Result ?? Enumerable.Empty<ExternalCalendarDTO>()).Append(disconnectedItem);
            // The current Calendar is passed along with the choices.
            var calendarPickResult = await this.DialogServices.PickValue(AppResources.AccountOptionsPageCalendar, values, Calendar);
            if (calendarPickResult.Cancelled)
            {
                return;
            }

            // The disconnect entry is recognized only by its null MobileCalendarId.
            if (calendarPickResult.Value.MobileCalendarId == null)
            {
                await ProfileService.ResetCurrentExternalCalendar();
            }
            else
            {
                await ProfileService.SetCurrentExternalCalendar(calendarPickResult.Value);
            }

            // Read back from the service instead of using the picked item, so Calendar shows what
            // the service now reports as current.
            Calendar = await ProfileService.GetCurrentExternalCalendar();
        }

        /// <summary>
        /// The time is saved first; ReminderTime and the success alert change only then.
        /// </summary>
        private async Task OnSelectReminderTime()
        {
            // The picker starts from the current ReminderTime.
            var timePickResult = await DialogServices.PickTime(
                AppResources.AccountPreferencesPageRemindToScanTimeAlertTitle,
                ReminderTime,
                AppResources.AccountPreferencesPageRemindToScanTimeAlertMessage);

            if (timePickResult.Cancelled)
            {
                return;
            }

            if (!await ExecuteBlocking(() => ProfileService.SetRemindMeToScanHourMinutes(timePickResult.Value)))
            {
                return;
            }

            ReminderTime = timePickResult.Value;
            await DialogServices.DisplayAlertAsync(
                AppResources.AccountPreferencesPageRemindToScanTimeAlertTitle,
                AppResources.AccountPreferencesPageRemindToScanTimeSuccessAlertMessage,
                AppResources.Ok);
        }

        private async Task OnEvernoteCommand()
        {
            // When available, opens the Evernote settings with the current User as a navigation
            // parameter.
            if (EvernoteAvailable)
            {
                var parameters = new NavigationParameters
                {
                    { nameof(User), User }
                };
                await NavigationService.NavigateAsync(nameof(EvernoteSettingsViewModel), parameters);
            }
            else
            {
                await DialogServices.DisplayAlertAsync(AppResources.AccountPreferencesPageEvernote, "To be implemented during the integration", "Ok");
            }
        }

        /// <summary>
        /// Sends the current values of all five flags. Exceptions are swallowed so a tracking
        /// failure cannot interrupt a setting that has already been saved.
        /// </summary>
        private void SendAnalytics()
        {
            try
            {
                // Reads the backing fields, which already hold the new value because SetProperty
                // ran before this call.
                AnalyticService.TrackAccountPreferenceChange(_syncCalendar, _scanReminderEnabled, _isNotesAutoClassified, _isCardsAutoClassified, _isFlashcardsAutoClassified);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reverses the mapping in OnInitializeAsync: each selected row i sets bit i. With Sunday
        /// and Tuesday selected the result is 1 | 4 = 5; with no row selected it is 0.
        /// </summary>
        private int GetDaysInt()
        {
            var value = 0;
            for (var i = 0; i < DayValues.Count; i++)
            {
                if (DayValues[i].Selected)
                {
                    value |= 1 << i;
                }
                else
                {
                    value |= 0 << i;
                }
            }

            return value;
        }
    }

    /// <summary>
    /// One weekday row for the reminder picker. Name is the display text, and Selected matches one
    /// bit of RemindMeToScanDays.
    /// </summary>
    public class DayItem : Prism.Mvvm.BindableBase
    {
        private bool _selected;

        /// <summary>
        /// Has no change notification; it is set only when the row is created.
        /// </summary>
        public string Name { get; set; }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }
    }

}
