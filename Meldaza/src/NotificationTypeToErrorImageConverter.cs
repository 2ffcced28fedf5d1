/*
 * Chooses a placeholder image name from a NotificationType: News gets its own image and every
 * other type gets the contact image. A value that isn't a NotificationType returns null.
 */
using System;
using System.Globalization;
using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    public class NotificationTypeToErrorImageConverter : IValueConverter
    {
        private const string NewsErrorImage = "loading_placeholder";
        private const string ContactErrorImage = "contactplaceholder";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ViewModels.NotificationType)
            {
                var type = (ViewModels.NotificationType)value;
                // Any value other than News, including a number outside the named members, gets
                // the contact placeholder.
                if (type == ViewModels.NotificationType.News)
                {
                    return NewsErrorImage;
                }
                return ContactErrorImage;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
