/*
 * Weekday bit flags for scan schedules, one bit per day with Sunday lowest, which combine with
 * bitwise OR.
 */
namespace main_shared.Configuration
{
    public static class CalendarConstant
    {
        public const int ScanSunday = 0b00000001;
        public const int ScanMonday = 0b00000010;
        public const int ScanTuesday = 0b00000100;
        public const int ScanWednesday = 0b00001000;
        public const int ScanThursday = 0b00010000;
        public const int ScanFriday = 0b00100000;
        public const int ScanSaturday = 0b01000000;

        /// <summary>
        /// This is 127, all seven day bits; Monday|Friday would be 34.
        /// </summary>
        public const int ScanAllWeek = 0b01111111;
    }
}
