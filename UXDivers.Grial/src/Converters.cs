// Stand-in for the Grial UI kit's value converters (BooleanToObjectConverter<T>,
// GreaterThanOrEqualConverter); the kit is not to be had.
using System.Globalization;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public class BooleanToObjectConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        /// <summary>
        /// Only a boxed true gives TrueValue. Null, false and any non-bool value give FalseValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is true ? TrueValue : FalseValue;

        /// <summary>
        /// Gives true only when the value equals TrueValue, so FalseValue and anything else map
        /// back to false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Equals(value, TrueValue);
    }

    public class GreaterThanOrEqualConverter : IValueConverter
    {
        public double Threshold { get; set; }

        /// <summary>Given in XAML as text ("False"), made the target's type when converting.</summary>
        public object TrueValue { get; set; }

        public object FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives FalseValue with no parsing. Text is read in the invariant culture, so
            // "1.5" parses on any device. With Threshold 3, the value 3 gives TrueValue.
            var result = value != null && System.Convert.ToDouble(value, CultureInfo.InvariantCulture) >= Threshold ? TrueValue : FalseValue;
            // A nullable target is unwrapped first, so "False" bound to bool? comes out as false.
            return result is string text && targetType != null && targetType != typeof(string) && targetType != typeof(object)
                ? System.Convert.ChangeType(text, Nullable.GetUnderlyingType(targetType) ?? targetType, CultureInfo.InvariantCulture)
                : result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
