/*
 * Provides a two-column Syncfusion picker whose second column lists years. Its first column lists
 * either month abbreviations or every day from a start date to the end of a year. The columns are
 * rebuilt whenever one of the three bindable properties changes. In day mode they are also rebuilt
 * whenever the selected year differs from the year last shown, so the day column follows the
 * chosen year. Month abbreviations are computed once from the current culture and shared by all
 * instances and by the static lookup helpers.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Meldaza.Models;
using Syncfusion.SfPicker.XForms;
using Xamarin.Forms;

namespace Meldaza
{
    public class CustomDatePicker : SfPicker
    {
        /// <summary>
        /// Created without a default value, so it starts false and the picker starts in month mode.
        /// </summary>
        public static readonly BindableProperty ShouldHaveDaysProperty = BindableProperty.Create("ShouldHaveDays", typeof(bool), typeof(CustomDatePicker));

        /// <summary>
        /// Defaults to true, giving years 1990 to 2049; false starts the year list at the current
        /// year.
        /// </summary>
        public static readonly BindableProperty ShouldHavePastDatesProperty = BindableProperty.Create("ShouldHavePastDates", typeof(bool), typeof(CustomDatePicker), true);

        /// <summary>
        /// In day mode, the first listed day; its year also decides which year CreateDataSource
        /// lists days for.
        /// </summary>
        public static readonly BindableProperty StartDateProperty = BindableProperty.Create(nameof(StartDate), typeof(DateTime), typeof(CustomDatePicker), default(DateTime));

        /// <summary>
        /// Built lazily by InitializeMonths; index 0 is January. Being static, it keeps the culture
        /// seen at first use for every later instance.
        /// </summary>
        private static string[] _MonthAbbr;

        /// <summary>
        /// Year whose days the day column currently shows; OnPropertyChanged compares the selected
        /// year with it to decide whether to rebuild.
        /// </summary>
        private int ActualYear;

        public CustomDatePicker()
        {
            // Built from the property defaults; setting any of the three properties later replaces
            // it through OnPropertyChanged.
            ItemsSource = CreateDataSource();
            ShowFooter = true;
            ActualYear = DateTime.Now.Year;
        }

        public bool ShouldHaveDays
        {
            get => (bool)GetValue(ShouldHaveDaysProperty);
            set => SetValue(ShouldHaveDaysProperty, value);
        }

        public bool ShouldHavePastDates
        {
            get => (bool)GetValue(ShouldHavePastDatesProperty);
            set => SetValue(ShouldHavePastDatesProperty, value);
        }

        public DateTime StartDate
        {
            get => (DateTime)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }

        /// <summary>
        /// Reverse of GetMonthAbbr: returns the 1-based month for an exact, case-sensitive match of
        /// a cached abbreviation, or -1 when none matches, e.g. the abbreviation at index 2 gives
        /// 3.
        /// </summary>
        public static int GetMonthNumber(string abbr)
        {
            InitializeMonths();
            for (var i = 0; i < 12; i++)
            {
                if (_MonthAbbr[i] == abbr)
                {
                    return i + 1;
                }
            }
            return -1;
        }

        public static string GetMonthAbbr(int number)
        {
            InitializeMonths();
            // Values outside 1 to 12 return null rather than throwing.
            if (number <= 0 || number > 12)
            {
                return null;
            }
            return _MonthAbbr[number - 1];
        }

        private static void InitializeMonths()
        {
            if (_MonthAbbr == null)
            {
                _MonthAbbr = new string[12];
                for (var i = 0; i < 12; i++)
                {
                    var monthName = LanguageHelper.CurrentCulture.DateTimeFormat.GetMonthName(i + 1);

                    var abbr = string.Empty;

                    // Grows the prefix one character at a time from three until no earlier month
                    // already uses it; e.g. if an earlier month took "Mar", a later name beginning
                    // "Mar" tries four letters next. If every prefix collides, the loop ends
                    // holding the full name.
                    for (var j = 3; j <= monthName.Length; j++)
                    {
                        abbr = monthName.Substring(0, j);

                        if (!_MonthAbbr.Any(m => m == abbr))
                        {
                            break;
                        }
                    }
                    _MonthAbbr[i] = abbr;
                }
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Each of these settings changes which columns and years appear, so the whole source
            // is rebuilt.
            if (propertyName == ShouldHaveDaysProperty.PropertyName
                || propertyName == ShouldHavePastDatesProperty.PropertyName
                || propertyName == StartDateProperty.PropertyName)
            {
                ItemsSource = CreateDataSource();
            }
            
            if (SelectedItem != null 
                && ShouldHaveDays)
            {
                // The selection holds one value per column; index 1 is the year column in both
                // layouts and holds a string, so it is parsed back to an int.
                var yearOnSelection = int.Parse((string)((System.Collections.ObjectModel.ObservableCollection<object>)SelectedItem)[1]);
                // E.g. picking 2031 while ActualYear is the current year rebuilds the day column
                // to run from 1 January to 31 December 2031. It then records 2031, so later
                // changes with the same year do not rebuild again.
                if (ActualYear != yearOnSelection)
                {
                    ItemsSource = UpdateDataSource(yearOnSelection);
                    ActualYear = yearOnSelection;                   
                }
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<object> CreateDataSource()
        {
            InitializeMonths();

            var monthCollection = new System.Collections.ObjectModel.ObservableCollection<object>();

            for (var i = 0; i < 12; i++)
            {
                monthCollection.Add(_MonthAbbr[i]);
            }

            var yearCollection = new System.Collections.ObjectModel.ObservableCollection<object>();

            if (ShouldHavePastDates)
            {
                // The upper bound is exclusive, so the last year offered is 2049.
                for (var i = 1990; i < 2050; i++)
                {
                    yearCollection.Add(i.ToString());
                }
            }
            else
            {
                for (var i = DateTime.Now.Year; i < 2050; i++)
                {
                    yearCollection.Add(i.ToString());
                }
            }

            if (ShouldHaveDays)
            {
                var dayCollection = new System.Collections.ObjectModel.ObservableCollection<object>();
                DateTime startOfYear;

                // Days start from StartDate itself, not from 1 January, and run to 31 December of
                // StartDate's year.
                startOfYear = StartDate;

                var endTime = new DateTime(startOfYear.Year, 12, 31);

                for (var dayLooper = startOfYear.Date; dayLooper <= endTime.Date; dayLooper = dayLooper.AddDays(1))
                {
                    // Takes at most three characters of the culture's abbreviated day and month
                    // names, keeping shorter names whole.
                    var dayOfWeek = new string(LanguageHelper.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(dayLooper.DayOfWeek).Take(3).ToArray()).ToLower();
                    var monthAbbr = new string(LanguageHelper.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(dayLooper.Month).Take(3).ToArray()).ToLower();

                    // E.g. a Monday the 5th in a culture abbreviating as "Mon" and "Jan" shows as
                    // "mon 5 jan"; the PickerDisplayDate also keeps the date itself.
                    var displayDate = $"{dayOfWeek} {dayLooper.Day} {monthAbbr}";

                    dayCollection.Add(new PickerDisplayDate(displayDate, dayLooper.Date));
                }

                // Day mode: the day column replaces the month column at index 0, keeping years at
                // index 1 for OnPropertyChanged.
                return new System.Collections.ObjectModel.ObservableCollection<object>
                {
                    dayCollection,
                    yearCollection
                };

            }
            else
            {
                // Month mode: month abbreviations in column 0, years in column 1.
                return new System.Collections.ObjectModel.ObservableCollection<object>
                {
                    monthCollection,
                    yearCollection
                };
            }
        }

        /// <summary>
        /// Same layout and year list as CreateDataSource, except that the day column covers the
        /// given year instead of StartDate's year.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<object> UpdateDataSource(int year)
        {
            InitializeMonths();

            var monthCollection = new System.Collections.ObjectModel.ObservableCollection<object>();

            for (var i = 0; i < 12; i++)
            {
                monthCollection.Add(_MonthAbbr[i]);
            }

            var yearCollection = new System.Collections.ObjectModel.ObservableCollection<object>();

            if (ShouldHavePastDates)
            {
                for (var i = 1990; i < 2050; i++)
                {
                    yearCollection.Add(i.ToString());
                }
            }
            else
            {
                for (var i = DateTime.Now.Year; i < 2050; i++)
                {
                    yearCollection.Add(i.ToString());
                }
            }

            if (ShouldHaveDays)
            {
                var dayCollection = new System.Collections.ObjectModel.ObservableCollection<object>();
                DateTime startOfYear;

                // Only the current year starts at StartDate; any other year, past or future, lists
                // every day from 1 January.
                if (year != DateTime.Now.Year)
                {
                    startOfYear = new DateTime(year, 1, 1);
                }
                else
                {
                    startOfYear = StartDate;
                }

                var endTime = new DateTime(year, 12, 31);

                for (var dayLooper = startOfYear.Date; dayLooper <= endTime.Date; dayLooper = dayLooper.AddDays(1))
                {
                    var dayOfWeek = new string(LanguageHelper.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(dayLooper.DayOfWeek).Take(3).ToArray()).ToLower();
                    var monthAbbr = new string(LanguageHelper.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(dayLooper.Month).Take(3).ToArray()).ToLower();

                    var displayDate = $"{dayOfWeek} {dayLooper.Day} {monthAbbr}";

                    dayCollection.Add(new PickerDisplayDate(displayDate, dayLooper.Date));
                };

                return new System.Collections.ObjectModel.ObservableCollection<object>
                {
                    dayCollection,
                    yearCollection
                };

            }
            else
            {
                return new System.Collections.ObjectModel.ObservableCollection<object>
                {
                    monthCollection,
                    yearCollection
                };
            }
        }
    }
}
