using System;
using System.Collections.ObjectModel;
using System.Linq;
using Meldaza.Models;
using Syncfusion.SfPicker.XForms;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The hour and minute picker: one hour and one minute column (Single) or two pairs, start and
    /// end (Double, SmartMargin). Items are two-digit strings, as the view models read them.
    /// </summary>
    public class CustomTimePicker : SfPicker
    {
        public static readonly BindableProperty PickerTypeProperty =
            BindableProperty.Create(nameof(PickerType), typeof(TimePickerType), typeof(CustomTimePicker), TimePickerType.Single,
                propertyChanged: (b, o, n) => ((CustomTimePicker)b).ItemsSource = CreateDataSource((TimePickerType)n));

        public CustomTimePicker()
        {
            ItemsSource = CreateDataSource(PickerType);
        }

        public TimePickerType PickerType
        {
            get => (TimePickerType)GetValue(PickerTypeProperty);
            set => SetValue(PickerTypeProperty, value);
        }

        internal static ObservableCollection<object> TwoDigits(int count)
        {
            return new ObservableCollection<object>(Enumerable.Range(0, count).Select(i => (object)i.ToString("D2")));
        }

        private static ObservableCollection<object> CreateDataSource(TimePickerType type)
        {
            var columns = new ObservableCollection<object> { TwoDigits(24), TwoDigits(60) };
            if (type != TimePickerType.Single)
            {
                columns.Add(TwoDigits(24));
                columns.Add(TwoDigits(60));
            }

            return columns;
        }
    }

    /// <summary>
    /// The picker of a length of time: hours and minutes, two-digit strings.
    /// </summary>
    public class CustomTimeAmountPicker : SfPicker
    {
        public CustomTimeAmountPicker()
        {
            ItemsSource = new ObservableCollection<object> { CustomTimePicker.TwoDigits(24), CustomTimePicker.TwoDigits(60) };
        }
    }

    /// <summary>
    /// The reminder picker: a day (from today, for two years), an hour and a minute. Days are
    /// PickerDisplayDate, written as the reminder popup writes its own ("tue 5 mar 2024").
    /// </summary>
    public class CustomDateTimePicker : SfPicker
    {
        public CustomDateTimePicker()
        {
            var culture = LanguageHelper.CurrentCulture;
            var days = new ObservableCollection<object>();
            for (var day = DateTime.Today; day < DateTime.Today.AddYears(2); day = day.AddDays(1))
            {
                var dayName = culture.DateTimeFormat.GetAbbreviatedDayName(day.DayOfWeek);
                var monthName = culture.DateTimeFormat.GetAbbreviatedMonthName(day.Month);
                var display = $"{(dayName.Length > 3 ? dayName.Substring(0, 3) : dayName)} {day.Day} {(monthName.Length > 3 ? monthName.Substring(0, 3) : monthName)} {day.Year}".ToLower();
                days.Add(new PickerDisplayDate(display, day));
            }

            ItemsSource = new ObservableCollection<object> { days, CustomTimePicker.TwoDigits(24), CustomTimePicker.TwoDigits(60) };
        }
    }
}
