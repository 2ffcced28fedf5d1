/*
 * Turns either a FlashcardVisibility value or a FlashCardPageModel into the localized label for
 * the side or sides shown. Any other value, including null, gives an empty string.
 */
using System;
using System.Globalization;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    public class FlashcardVisibilityTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is FlashcardVisibility)
            {
                var visibility = (FlashcardVisibility)value;
                switch (visibility)
                {
                    case FlashcardVisibility.Front:
                        return AppResources.FlashCardFront;
                    case FlashcardVisibility.Back:
                        return AppResources.FlashCardBack;
                    // Any FlashcardVisibility other than Front or Back, including a number outside
                    // the named members, yields the front-and-back label.
                    default:
                        return AppResources.FlashCardFrontAndBack;
                }
            }

            if (value is FlashCardPageModel item)
            {
                item = (FlashCardPageModel)value;
                if (item == null)
                {
                    return string.Empty;
                }

                // For a page model only the IsBack flag matters: true gives the back label and
                // false the front label.
                return item.IsBack ? AppResources.FlashCardBack : AppResources.FlashCardFront;
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
