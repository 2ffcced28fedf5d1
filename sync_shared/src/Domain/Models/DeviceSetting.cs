/*
 * DeviceSetting extends DeviceSettingDTO and copies from a DTO the device's preferences together
 * with its description. The preferences cover sync, notifications, sound, snooze, geolocation,
 * color classification, calendar, scan reminder and revision terms. The description covers UUID,
 * Plateform, OS version, locale, brand, model, screen size and app version.
 */
namespace sync_shared.Domain.Models
{
    public class DeviceSetting : global::sync_shared.Services.OpenAPI.v1.DeviceSettingDTO
    {
        public DeviceSetting() { }

        /// <summary>
        /// Copies the DTO property by property, so any field added to DeviceSettingDTO must also be
        /// assigned here or it will be lost in conversion.
        /// </summary>
        public DeviceSetting(global::sync_shared.Services.OpenAPI.v1.DeviceSettingDTO dto)
        {
            // A null DTO yields settings left at their defaults.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            IsWifiSynchronizationEnabled = dto.IsWifiSynchronizationEnabled;
            IsNotificationEnabled = dto.IsNotificationEnabled;
            IsSoundEnabled = dto.IsSoundEnabled;
            SnoozeMinutes = dto.SnoozeMinutes;
            IsGeolocationEnabled = dto.IsGeolocationEnabled;
            IsNotesClassifiedByColor = dto.IsNotesClassifiedByColor;
            IsCardsClassifiedByColor = dto.IsCardsClassifiedByColor;
            IsFlashCardsClassifiedByColor = dto.IsFlashCardsClassifiedByColor;
            IsCalendarEnabled = dto.IsCalendarEnabled;
            IsScanReminderEnabled = dto.IsScanReminderEnabled;
            // The scan reminder time is kept as three separate values, day, hour and minute, and
            // all three are copied together.
            ScanReminderDay = dto.ScanReminderDay;
            ScanReminderHour = dto.ScanReminderHour;
            ScanReminderMinute = dto.ScanReminderMinute;
            DeviceUUID = dto.DeviceUUID;
            Plateform = dto.Plateform;
            OsVersion = dto.OsVersion;
            Locale = dto.Locale;
            Brand = dto.Brand;
            Model = dto.Model;
            ScreenSize = dto.ScreenSize;
            MeldazaVersion = dto.MeldazaVersion;
            NoteRevisionTerms = dto.NoteRevisionTerms;
            CardRevisionTerms = dto.CardRevisionTerms;
        }
    }
}
