/*
 * Returns the element at the index given by the converter parameter when the value is an IList,
 * and returns the value itself when it isn't a list.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace Meldaza
{
    public class ItemAtConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var index = 0;
            if (parameter is int i)
            {
                index = i;
            }
            else if (parameter is string s)
            {
                // A string that doesn't parse leaves the index at 0, as does a missing or non-int
                // parameter.
                int.TryParse(s, out index);
            }

            if (value is IList list)
            {
                // An index at or beyond Count returns null: with three items, index 3 gives null
                // and index 2 gives the last item.
                if (list.Count <= index)
                {
                    return null;
                }
                return list[index];
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
