/*
 * Picks a progress color from application resources by an integer value: up to 30 gives
 * ErrorColor, 31 to 70 gives WarningColor, and above 70 gives OkColor. Non-int values give
 * Color.Default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Meldaza
{
    public class ProgressBarColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                var intvalue = (int)value;
                if (intvalue <= 30)
                {
                    // The keys are looked up in Application.Current.Resources on each call, so all
                    // three colors must be defined there. Negative values also take the error
                    // color.
                    return (Color)Application.Current.Resources["ErrorColor"];
                }
                else if (intvalue > 30 && intvalue <= 70)
                {
                    return (Color)Application.Current.Resources["WarningColor"];
                }
                else if (intvalue > 70)
                {
                    return (Color)Application.Current.Resources["OkColor"];
                }
            }

            return Color.Default;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
