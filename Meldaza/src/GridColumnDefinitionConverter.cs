/*
 * Sizes a grid column from text: a non-empty string gives a star width that takes the remaining
 * space, while an empty string, null or any non-string value gives an automatic width.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Meldaza
{
    public class GridColumnDefinitionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string result)
            {
                if (!String.IsNullOrEmpty(result))
                {
                    return GridLength.Star;
                }
                return GridLength.Auto;
            }
            return GridLength.Auto;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
