/*
 * Multi-binding converter that formats a start and an end DateTimeOffset into a localized
 * time-range string. It uses each value's own hour and minute as two-digit numbers, with no time
 * zone conversion.
 */
using System;
using System.Globalization;
using Meldaza.Resx;
using Xamarin.Forms;

namespace Meldaza
{
    public class EventTimeRangeMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns an empty string unless the target accepts a string and both of the first two
            // values are non-null; any extra values are ignored.
            if (values == null || !targetType.IsAssignableFrom(typeof(string)) || values.Length < 2 || values[0] == null || values[1] == null)
            {
                return string.Empty;
            }

            var startTime = (DateTimeOffset)values[0];
            var endTime = (DateTimeOffset)values[1];

            return string.Format(AppResources.CalendarEventPageTimeRange, startTime.Hour.ToString("D2"),
                startTime.Minute.ToString("D2"), endTime.Hour.ToString("D2"), endTime.Minute.ToString("D2"));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
