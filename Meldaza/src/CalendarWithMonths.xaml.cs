/*
 * A composite calendar view that pairs a Syncfusion calendar with a horizontal strip of translated
 * month names and a year label, all kept in step through the bindable ActualDate. Tapping a month,
 * swiping the calendar or binding a new date all funnel into OnActualDateChanged. That method
 * moves the calendar, restyles the year label, marks exactly one month selected and scrolls the
 * strip to it. Month and day labels come from a translation service and the current culture, and
 * are reapplied whenever a CultureChangedEvent is published.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Syncfusion.SfCalendar.XForms;
using Meldaza.Models;
using Meldaza.Helpers;
using Prism.Ioc;
using Prism.Events;
using UXDivers.Grial;
using System.Windows.Input;
using main_shared.Domain.Services;
using DryIoc;

namespace Meldaza
{
    public partial class CalendarWithMonths : ContentView
    {
        public static readonly BindableProperty CalendarInlineEventsProperty = BindableProperty.Create(nameof(CalendarInlineEvents), typeof(CalendarEventCollection), typeof(CalendarWithMonths), null, BindingMode.OneWay);
        /// <summary>
        /// Only changes to ActualDate and CalendarHeight are pushed into child controls; the other
        /// properties are plain bindable storage here.
        /// </summary>
        public static readonly BindableProperty ActualDateProperty = BindableProperty.Create(nameof(ActualDate), typeof(DateTime), typeof(CalendarWithMonths), null, BindingMode.OneWay, propertyChanged: (b, o, n) => ((CalendarWithMonths)b).OnActualDateChanged((DateTime)n));
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(CalendarWithMonths), null, BindingMode.OneWay);
        public static readonly BindableProperty NumberOfWeeksInViewProperty = BindableProperty.Create(nameof(NumberOfWeeksInView), typeof(int), typeof(CalendarWithMonths), null, BindingMode.OneWay);
        public static readonly BindableProperty SelectYearCommandProperty = BindableProperty.Create(nameof(SelectYearCommand), typeof(ICommand), typeof(CalendarWithMonths), null, BindingMode.OneWay);
        public static readonly BindableProperty CalendarHeightProperty = BindableProperty.Create(nameof(CalendarHeight), typeof(double), typeof(CalendarWithMonths), null, BindingMode.OneWay, propertyChanged: (b, o, n) => ((CalendarWithMonths)b).OnCalendarHeightChanged());

        private Prism.Events.SubscriptionToken _changeCultureSubscription;

        public CalendarWithMonths()
        {
            InitializeComponent();

            var container = Prism.PrismApplicationBase.Current.Container;
            var monthsList = TextForMonth();
            var monthsModelList = new List<MonthItem>();
            // One command instance is shared by every month template, so the handler learns which
            // month was tapped only from the MonthItem it receives.
            var onTap = new XCommand<MonthItem>(OnSelectionChangedCommand, null);

            for (int i = 0; i < monthsList.Count; i++)
            {
                // The translated name is compared with the current month formatted by the thread
                // culture, so the initial highlight appears only when both texts match exactly.
                var monthItem = new MonthItem { Name = monthsList[i], IsSelected = monthsList[i] == DateTime.Now.ToString("MMMM") };

                var monthItemTemplate = new MonthItemTemplate { BindingContext = monthItem, TapCommand = onTap };

                monthsModelList.Add(monthItem);
                monthStack.Children.Add(monthItemTemplate);
            }

            // Months must be assigned before RefreshNames, which indexes into it by position.
            Months = monthsModelList;
            RefreshNames();

            var eventAggregator = container.Resolve<IEventAggregator>();

            if (_changeCultureSubscription == null)
            {
                // The stored token keeps this one subscription, and each culture change rewrites
                // the day and month labels in place.
                _changeCultureSubscription = eventAggregator.GetEvent<CultureChangedEvent>().Subscribe(payload =>
                {
                    RefreshNames();
                });
            }

            // Calendar navigation feeds back into ActualDate, so the year label and month strip
            // follow swipes.
            calendar.MonthChanged += Calendar_MonthChanged;

            var maxDate = calendar.MaxDate;
            var minDate = calendar.MinDate;
        }

        public List<MonthItem> Months { get; private set; }

        public CalendarEventCollection CalendarInlineEvents
        {
            get { return (CalendarEventCollection)GetValue(CalendarInlineEventsProperty); }
            set { SetValue(CalendarInlineEventsProperty, value); }
        }

        public DateTime ActualDate
        {
            get { return (DateTime)GetValue(ActualDateProperty); }
            set { SetValue(ActualDateProperty, value); }
        }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public int NumberOfWeeksInView
        {
            get { return (int)GetValue(NumberOfWeeksInViewProperty); }
            set { SetValue(NumberOfWeeksInViewProperty, value); }
        }

        public ICommand SelectYearCommand
        {
            get { return (ICommand)GetValue(SelectYearCommandProperty); }
            set { SetValue(SelectYearCommandProperty, value); }
        }

        public double CalendarHeight
        {
            get { return (double)GetValue(CalendarHeightProperty); }
            set { SetValue(CalendarHeightProperty, value); }
        }

        /// <summary>
        /// Relies on month names being unique, since the tapped item is found again by Name rather
        /// than by reference.
        /// </summary>
        void OnSelectionChangedCommand(MonthItem month)
        {
            Months.ForEach(x => x.IsSelected = false);

            var monthIndex = Months.FindIndex(x => x.Name == month.Name);

            Months[monthIndex].IsSelected = true;
            // The position in Months is the month number minus one; tapping the fourth item yields
            // day 1 of month 4 in the current ActualDate year. The assignment runs
            // OnActualDateChanged, which moves the calendar.
            ActualDate = new DateTime(ActualDate.Year, (monthIndex + 1), 1);

            // Reads the date back from the calendar so ActualDate matches whatever the calendar
            // actually navigated to.
            ActualDate = calendar.MoveToDate;
        }

        void RefreshNames()
        {
            string[] dayNames = LanguageHelper.CurrentCulture.DateTimeFormat.DayNames;

            for (int i = 0; i < dayNames.Length; i++)
            {
                // Cuts each day name to two characters for the calendar header. Every name must
                // have at least two characters, or Substring throws.
                dayNames[i] = dayNames[i].Substring(0, 2);
            }

            calendar.CustomDayLabels = dayNames.ToList();

            var monthsList = TextForMonth();

            // Names are replaced position by position, so the translated list must have at least
            // as many entries as Months.
            for (int i = 0; i < Months.Count; i++)
            {
                Months[i].Name = monthsList[i];
            }
        }

        void Calendar_MonthChanged(object sender, MonthChangedEventArgs e)
        {
            // Setting ActualDate pushes the same date back into MoveToDate. Because a bindable
            // property does not raise its change callback for an equal value, this round trip
            // stops there.
            ActualDate = calendar.MoveToDate;
        }

        void OnActualDateChanged(DateTime newDate)
        {
            // Skips calls made before the constructor has built Months, and the default DateTime
            // value, which means no date has been set.
            if (Months == null || newDate == DateTime.MinValue)
                return;

            calendar.MoveToDate = newDate;

            yearLabel.Text = newDate.ToString("yyyy");
            yearLabel.FontAttributes = FontAttributes.Bold;
            // The AccentColor key must exist in the application resources, or the indexer throws.
            yearLabel.TextColor = (Color)Application.Current.Resources["AccentColor"];

            Months.ForEach(x => x.IsSelected = false);

            // Month 1 maps to index 0, so March selects Months[2]; this needs all twelve entries.
            var month = Months[newDate.Month - 1];
            month.IsSelected = true;

            ScrollToMonth(month);
        }

        void OnCalendarHeightChanged()
        {
            calendar.HeightRequest = CalendarHeight;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Child widths are only known after layout, so the current date is reapplied once the
            // view has a real width, letting ScrollToMonth compute an offset.
            if (width > 0)
            {
                OnActualDateChanged(ActualDate);
            }
        }

        /// <summary>
        /// Sums the widths of the items before the target. With items 80 wide, April scrolls to
        /// 240.
        /// </summary>
        void ScrollToMonth(MonthItem month)
        {
            var offset = 0.0;

            foreach (var child in monthStack.Children)
            {
                if (child.BindingContext == month)
                {
                    break;
                }

                // monthScroll not yet updated
                if (child.Width <= 0)
                {
                    // If any preceding item is not yet measured, no scroll happens; the call from
                    // OnSizeAllocated repeats it later.
                    return;
                }

                offset += child.Width;
            }

            // Only the horizontal offset changes, and the scroll is animated; the returned task is
            // not awaited.
            monthScroll.ScrollToAsync(offset, 0, true);
        }

        List<string> TextForMonth()
        {
            List<string> text = new List<string>();

            var container = Prism.PrismApplicationBase.Current.Container;
            var sharedIocContainerService = container.Resolve<ISharedIOCContainerService>();

            // If the platform container has no translation service registered, an empty list is
            // returned and no month items are created.
            if (sharedIocContainerService.PlatformContainer.IsRegistered<ISharedTranslationService>())
            {
                var _sharedTranslationService = sharedIocContainerService.PlatformContainer.Resolve<ISharedTranslationService>();

                // The loop runs 1 through 12 and the switch maps each number to its month text, so
                // the list comes out in calendar order with January first.
                for (int i = 1; i < 13; i++)
                {
                    switch (i)
                    {
                        case 1:
                            text.Add(_sharedTranslationService.JanuaryText);
                            break;
                        case 2:
                            text.Add(_sharedTranslationService.FebruaryText);
                            break;
                        case 3:
                            text.Add(_sharedTranslationService.MarchText);
                            break;
                        case 4:
                            text.Add(_sharedTranslationService.AprilText);
                            break;
                        case 5:
                            text.Add(_sharedTranslationService.MayText);
                            break;
                        case 6:
                            text.Add(_sharedTranslationService.JuneText);
                            break;
                        case 7:
                            text.Add(_sharedTranslationService.JulyText);
                            break;
                        case 8:
                            text.Add(_sharedTranslationService.AugustText);
                            break;
                        case 9:
                            text.Add(_sharedTranslationService.SeptemberText);
                            break;
                        case 10:
                            text.Add(_sharedTranslationService.OctoberText);
                            break;
                        case 11:
                            text.Add(_sharedTranslationService.NovemberText);
                            break;
                        case 12:
                            text.Add(_sharedTranslationService.DecemberText);
                            break;
                        default:
                            break;
                    }
                }
            }

            return text;
        }
    }
}
