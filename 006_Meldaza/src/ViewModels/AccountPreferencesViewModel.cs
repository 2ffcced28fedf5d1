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
        private int _initalDays;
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
            set => SetProperty(ref _syncCalendar, value);
        }

        public ExternalCalendarDTO Calendar
        {
            get => _calendar;
            set => SetProperty(ref _calendar, value);
        }

        public bool ScanReminderEnabled
        {
            get => _scanReminderEnabled;
            set => SetProperty(ref _scanReminderEnabled, value);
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
                    ProfileService.GeoLocalisationEnabled = value;
                }
            }
        }

        public TimeSpan ReminderTime
        {
            get => _reminderTime;
            set => SetProperty(ref _reminderTime, value);
        }

        /// <summary>
        /// Offers the supported calendars plus a disconnect entry of type Unknown. The predicate
        /// holds for every entry when a calendar is already connected; otherwise it holds only for
        /// the disconnect entry.
        /// </summary>
        private async Task OnSelectCalendarCommand()
        {
            var calendarResponse = await RemoteStatusService.RunAsync<ICalendarServiceOpenAPIV2, IEnumerable<ExternalCalendarDTO>>(
                (proxy) => proxy.GetSupportedExternalCalendars());
            var connectedResponse = await RemoteStatusService.RunAsync<ICalendarServiceOpenAPIV2, bool>(
                (proxy) => proxy.HasEnableExternalCalendar());
            var alreadyConnected = connectedResponse.Response;
            var disconnectedItem = new ExternalCalendarDTO
            {
                Name = AppResources.AccountOptionsPageCalendarDisconnect,
                CalendarType = ExternalCalendarType.Unknown
            };
            var values = calendarResponse.Response;
            // Enumerable.Append returns a new sequence, so the result has to be reassigned.
            values = values.Append(disconnectedItem);
            var calendarPickResult =
               await this.DialogServices.PickValue(
                   AppResources.AccountOptionsPageCalendar,
                   values,
                   Calendar,
                   item => alreadyConnected || item.CalendarType == ExternalCalendarType.Unknown);
            if (calendarPickResult.Cancelled)
            {
                return;
            }

            // When a calendar is already connected, only a false result from the alert deletes the
            // connection. Otherwise the Google account connect flow starts.
            if (calendarPickResult.Value.CalendarType == ExternalCalendarType.Google)
            {
                if (alreadyConnected)
                {
                    var alertResult = await DialogServices.DisplayAlertAsync(
                        AppResources.AccountOptionsPageCalendar,
                        AppResources.GoogleCalendarAlreadyActiveMessage,
                        AppResources.StringOK,
                        AppResources.StringCancel);
                    if (!alertResult)
                    {
                        await RemoteStatusService.RunAsync<ICalendarServiceOpenAPIV2>(
                            (proxy) => proxy.Delete());
                    }
                }
                else
                {
                    await OAuthService.TryConnectGoogleAccount(AppResources.AccountOptionsPageCalendar);
                }
            }
            else if (calendarPickResult.Value.CalendarType == ExternalCalendarType.Outlook)
            {
                // Same rule as the Google branch, using the Outlook message and connect flow.
                if (alreadyConnected)
                {
                    var alertResult = await DialogServices.DisplayAlertAsync(
                        AppResources.AccountOptionsPageCalendar,
                        AppResources.OutlookCalendarAlreadyActiveMessage,
                        AppResources.StringOK,
                        AppResources.StringCancel);
                    if (!alertResult)
                    {
                        await RemoteStatusService.RunAsync<ICalendarServiceOpenAPIV2>(
                            (proxy) => proxy.Delete());
                    }
                }
                else
                {
                    await OAuthService.TryConnectOutlookAccount(AppResources.AccountOptionsPageCalendar);
                }
            }
            else if (calendarPickResult.Value.CalendarType == ExternalCalendarType.Unknown)
            {
                // The disconnect entry deletes the connection on the server and also clears the
                // local calendar service.
                await RemoteStatusService.RunAsync<ICalendarServiceOpenAPIV2>(
                    (proxy) => proxy.Delete());
                ProfileService.SetCalendarService(null);
            }

            // Compare to null because user could press back in the remote task
            if (calendarPickResult.Value != null)
            {
                Calendar = await ProfileService.GetCurrentExternalCalendar();
            }
        }

        /// <summary>
        /// The server is updated first. ReminderTime and the success alert change only when the
        /// call returns a value; a null response keeps the old time on screen.
        /// </summary>
        private async Task OnSelectReminderTime()
        {
            var timePickResult = await DialogServices.PickTime(
                AppResources.AccountPreferencesPageRemindToScanTimeAlertTitle,
                ReminderTime,
                AppResources.AccountPreferencesPageRemindToScanTimeAlertMessage);

            if (timePickResult.Cancelled)
            {
                return;
            }

            var hasProfileChanged =
                await RemoteStatusService.RunAsync<IUserServiceOpenAPIV2, ProfileSettingsChangeType?>(
                    proxy => proxy.ChangeHourMinute(timePickResult.Value));

            if (!hasProfileChanged.Response.HasValue)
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
                AnalyticService.TrackAccountPreferenceChange(_syncCalendar, _scanReminderEnabled, _isNotesAutoClassified, _isCardsAutoClassified, _isFlashcardsAutoClassified);
            }
            catch (Exception)
            {
            }
        }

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

        public string Name { get; set; }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }
    }

}
