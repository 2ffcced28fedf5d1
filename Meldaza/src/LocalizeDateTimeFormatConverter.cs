/*
 * Formats the text using the culture from the app's culture service rather than the binding's
 * culture argument, and takes an optional format string from the parameter. Values other than
 * DateTime or DateTimeOffset, including null, give an empty string.
 */
using System;
using System.Globalization;
using UXDivers.Grial;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// Convert the dateformat to local time with the correct CurrentCulture.
    /// </summary>
    public class LocalizeDateTimeFormatConverter : IValueConverter
    {
        /// <summary>
        /// Resolved once per converter instance through DependencyService, so the locator must be
        /// registered before the converter is created.
        /// </summary>
        private ICultureService _cultureService = DependencyService.Get<ICultureServiceLocator>().Service;
        const string DefaultFormat = "dddd dd MMMM yyyy";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string parameter keeps the default format of weekday, day, month name
            // and year.
            var format = DefaultFormat;
            if (parameter is string output)
            {
                format = output;
            }

            if (value is DateTime)
            {
                var dt = (DateTime)value;

                try
                {
                    // ToLocalTime treats a DateTime of unspecified kind as UTC. If conversion or
                    // formatting throws, the unconverted value is formatted with the same format
                    // and culture.
                    DateTime localDt = dt.ToLocalTime();
                    return localDt.ToString(format, _cultureService.CurrentCulture);
                }
                catch (Exception)
                {
                    return dt.ToString(format, _cultureService.CurrentCulture);
                }
            }
            else if (value is DateTimeOffset)
            {
                var dt = (DateTimeOffset)value;

                try
                {
                    return dt.ToLocalTime().ToString(format, _cultureService.CurrentCulture);
                }
                catch (Exception)
                {
                    return dt.ToString(format, _cultureService.CurrentCulture);
                }
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
