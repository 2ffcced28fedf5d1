/*
 * Repeats one bound value into an array of ValueIndexPair entries that pair it with each index
 * from 0 up to one less than the count given in the converter parameter.
 */
using System;
using System.Globalization;
using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    public class OneToManyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var groupSize = 0;
            if (parameter is int i)
            {
                groupSize = i;
            }
            else if (parameter is string s)
            {
                int.TryParse(s, out groupSize);
            }

            // Example: parameter "3" gives pairs with indices 0, 1 and 2. A missing, unparsable or
            // non-positive count still gives one pair at index 0, typed as a ValueIndexPair array
            // rather than an object array.
            if (groupSize > 0)
            {
                var values = new object[groupSize];
                for (int index = 0; index < groupSize; index++)
                {
                    values[index] = new ValueIndexPair<object, int>(value, index);
                }
                return values;
            }
            else
            {
                return new ValueIndexPair<object, int>[] { new ValueIndexPair<object, int>(value, 0) };
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
