using System;
using System.Globalization;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The small converters App.xaml declares for the pages.
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    public class IsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class IsNotEmptyStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// True for a number above zero (counts badges).
    /// </summary>
    public class GreaterThanZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value != null && System.Convert.ToDouble(value, CultureInfo.InvariantCulture) > 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class ToUpperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as string)?.ToUpper(culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}

namespace Meldaza
{
    /// <summary>
    /// A quiz score (0 to 100) to one of four values by its quarter; with ResxKeys the values
    /// are string keys and the app's text for the key is given.
    /// </summary>
    public class QuizScoreConverter<T> : IValueConverter
    {
        public bool ResxKeys { get; set; }

        public T LessThan25 { get; set; }

        public T Between25and50 { get; set; }

        public T Between50and75 { get; set; }

        public T MoreThan75 { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var score = value == null ? 0 : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            var result = score < 25 ? LessThan25 : score < 50 ? Between25and50 : score < 75 ? Between50and75 : MoreThan75;
            return ResxKeys ? Resx.AppResources.ResourceManager.GetString(result as string, Resx.AppResources.Culture) : result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// A percentage (0 to 100) to the share a progress bar shows (0 to 1).
    /// </summary>
    public class PercentageToChartConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value == null ? 0f : (float)(System.Convert.ToDouble(value, CultureInfo.InvariantCulture) / 100.0);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// The revision score of a note or card to the status icon of the detail page's toolbar,
    /// drawn with the icon font in the score's colour.
    /// </summary>
    public class RevisionScoreToToolbarItem : IValueConverter
    {
        public string FamilyFont { get; set; }

        public string Glyph { get; set; }

        public double Size { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            new FontImageSource
            {
                FontFamily = FamilyFont,
                Glyph = Glyph,
                Size = Size,
                Color = (Color)new RevisionScoreToColorConverter().Convert(value, typeof(Color), null, culture)
            };

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// A row of items as the list converters hand it to a template.
    /// </summary>
    public class GroupWrapper<T>
    {
        public GroupWrapper(T items)
        {
            Items = items;
        }

        public T Items { get; }
    }

    /// <summary>
    /// An item with its position, as OneToManyConverter hands it to a template.
    /// </summary>
    public class ValueIndexPair<TValue, TIndex>
    {
        public ValueIndexPair(TValue value, TIndex index)
        {
            Value = value;
            Index = index;
        }

        public TValue Value { get; }

        public TIndex Index { get; }
    }
}

namespace Meldaza
{
    /// <summary>
    /// A revision state (the RevisionStateType number) to its colour: revised green, on revision
    /// orange, not revised red, outside revision grey (main_shared's revision colours).
    /// </summary>
    public class RevisionScoreToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = value == null ? 0 : System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
            var color = (main_shared.ModelsDTO.Attributes.RevisionStateType)state switch
            {
                main_shared.ModelsDTO.Attributes.RevisionStateType.Revised => main_shared.ModelsDTO.Attributes.SpecialColorType.RevisionGreen,
                main_shared.ModelsDTO.Attributes.RevisionStateType.OnRevised => main_shared.ModelsDTO.Attributes.SpecialColorType.RevisionOrange,
                main_shared.ModelsDTO.Attributes.RevisionStateType.NotRevised => main_shared.ModelsDTO.Attributes.SpecialColorType.RevisionRed,
                _ => main_shared.ModelsDTO.Attributes.SpecialColorType.RevisionGray
            };
            return Color.FromRgb(color.R, color.G, color.B);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
