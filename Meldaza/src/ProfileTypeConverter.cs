/*
 * Returns true only when the converter parameter is one of three ProfileOption type objects and
 * the bound ProfileQuestionSteps value is the step that matches it. Each parameter type therefore
 * shows for exactly one step.
 */
using System;
using System.Globalization;
using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// Converter to see if a profilecontent is visible or not
    /// </summary>
    public class ProfileTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ProfileQuestionSteps)
            {
                var question = (ProfileQuestionSteps)value;
                // The parameter must be a Type object; any other parameter, including a type name
                // given as a string or null, gives false.
                var type = parameter as Type;
                if (type != null)
                {
                    // Example: parameter ProfileAgeOptionTypeDef with step ProfileAgeOption
                    // returns true, but the same parameter with step ProfileOption returns false.
                    if (type == typeof(sync_shared.Services.OpenAPI.v4.ProfileOptionTypeDef) && question == ProfileQuestionSteps.ProfileOption)
                    {
                        return true;
                    }

                    if (type == typeof(sync_shared.Services.OpenAPI.v4.ProfileAgeOptionTypeDef) && question == ProfileQuestionSteps.ProfileAgeOption)
                    {
                        return true;
                    }

                    if (type == typeof(sync_shared.Services.OpenAPI.v4.ProfileProOptionTypeDef) && question == ProfileQuestionSteps.ProfileProOption)
                    {
                        return true;
                    }


                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
