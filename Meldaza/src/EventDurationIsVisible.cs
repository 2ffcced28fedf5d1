/*
 * Binding converter that returns false only for an ExtendedScheduleAppointment lasting under 60
 * minutes, and true for longer ones and for any other value, including null.
 */
using System;
using System.Globalization;
using Meldaza.Models;
using Xamarin.Forms;

namespace Meldaza
{
    public class EventDurationIsVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var appointment = value as ExtendedScheduleAppointment;
            if (appointment != null)
            {
                // Total minutes are compared, so a 59.5-minute event is hidden while one of
                // exactly 60 minutes is shown.
                if ((appointment.EndTime - appointment.StartTime).TotalMinutes < 60)
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
