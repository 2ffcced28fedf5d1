using System;
using System.Globalization;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// Converter to calculate the percentage of a height given by a child
    /// value[0] = percentage of the first item
    /// value[1] = height of the child container
    /// </summary>
    public class PercentageHeightConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // value[0] must be a boxed double percentage and value[1] a boxed int height. Any
            // other types fall through to 0. For example, 25 and 200 give 50.
            if (value[0] is double)
            {
                var percentage = (double)value[0];
                if (value[1] is int)
                {
                    var height = (int)value[1];
                    // Zero or negative percentages give 0. Values above 100 are not capped.
                    if (percentage > 0)
                    {
                        return (percentage / 100) * height;
                    }
                }
            }

            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
