/*
 * Builds a scrollable list of 101 years around the current year and keeps one item marked as
 * selected in step with the bindable Year property. A tap marks the tapped year, sets Year (whose
 * change callback re-marks and scrolls to it), then runs YearSelectedCommand with that year.
 * Callers can use ScrollToSelected to bring the marked item into view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Meldaza
{
    public partial class YearSelectionControl : ContentView
    {
        public YearSelectionControl()
        {
            InitializeComponent();

            var yearList = new List<YearItem>();
            var currentYear = DateTime.Now.Year;
            
            // With current year Y, the loop covers Y-50 through Y+50 inclusive, and only Y starts
            // selected.
            for (var i = currentYear - 50; i <= currentYear + 50; i++)
            {
                yearList.Add(new YearItem
                {
                    Year = i,
                    IsSelected = currentYear == i
                });
            }

            collection.ItemsSource = YearList = yearList;;
        }
        
        public static readonly BindableProperty YearProperty = BindableProperty.Create("Year",
            typeof(int), typeof(YearSelectionControl), null, propertyChanged: (b, o, n) =>
            {
                var self = (YearSelectionControl) b;
                // Xamarin calls this only when the value actually changes, so setting the same
                // year again does not scroll.
                self.OnYearChanged((int)n);
            });
        
        public int Year
        {
            get => (int)GetValue(YearProperty);
            set => SetValue(YearProperty, value);
        }
        
        public static readonly BindableProperty YearSelectedCommandProperty = BindableProperty.Create("YearSelectedCommand",
            typeof(System.Windows.Input.ICommand), typeof(YearSelectionControl), null);

        public System.Windows.Input.ICommand YearSelectedCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(YearSelectedCommandProperty);
            set => SetValue(YearSelectedCommandProperty, value);
        }
        
        public List<YearItem> YearList { get; }

        public bool ScrollToSelected()
        {
            // Returns false when nothing is marked, such as after Year is set to a value outside
            // the listed range.
            var item = YearList.FirstOrDefault(y => y.IsSelected);

            if (item != null)
            {
                collection.ScrollTo(item, null, ScrollToPosition.Center, true);
                return true;
            }

            return false;
        }
        
        void OnYearChanged(int year)
        {
            
            foreach (var item in YearList)
            {
                // Every item is rewritten, so at most one stays marked, and an out-of-range year
                // leaves none marked and scrolls nowhere.
                item.IsSelected = item.Year == year;

                if (item.IsSelected)
                {
                    collection.ScrollTo(item, null, ScrollToPosition.Center, true);
                }
            }
        }
        
        void YearTapped(object sender, EventArgs e) 
        {
            // The tap's parameter must be a boxed int, or this cast throws.
            var year = (int)((TappedEventArgs) e).Parameter;
        
            YearList.ForEach(x =>
            {
                x.IsSelected = x.Year == year;
            });

            Year = year;

            // The command is skipped when unset or when CanExecute refuses the year.
            if (YearSelectedCommand != null && YearSelectedCommand.CanExecute(year))
                YearSelectedCommand.Execute(year);
        }
    }

    /// <summary>
    /// SetProperty raises a change notification only when IsSelected really changes.
    /// </summary>
    public class YearItem : BindableBase
    {
        public bool _isSelected;
        public int Year { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
