/*
 * Maps an ExtendedScheduleAppointment's duration to one of three size names, Small, Mid or Large,
 * for use in bindings. Anything that isn't an appointment, including null, is treated as Large.
 */
using System;
using System.Globalization;
using Meldaza.Models;
using Xamarin.Forms;

namespace Meldaza
{
    public class EventSizingConverter : IValueConverter
    {
        private const string SmallSizeName = "Small";
        private const string MidSizeName = "Mid";
        private const string LargSizeName = "Large";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var appointment = value as ExtendedScheduleAppointment;
            if (appointment != null)
            {
                var duration = appointment.EndTime - appointment.StartTime;
                // Both thresholds are inclusive: 20 minutes gives Small, 30 and 40 give Mid, and
                // 41 gives Large. A negative duration, where the end comes before the start, also
                // gives Small.
                if (duration.TotalMinutes <= 20)
                {
                    return SmallSizeName;
                }
                else if (duration.TotalMinutes <= 40)
                {
                    return MidSizeName;
                }
                else
                {
                    return LargSizeName;
                }
            }
            else
            {
                return LargSizeName;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
