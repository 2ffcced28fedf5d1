/*
 * Keeps a calendar control and a horizontal strip of tappable month items in step with the
 * bindable ActualDate. The constructor builds one MonthItem and one template per translated month
 * name. Tapping a month, paging the calendar and each size allocation all lead to ActualDate, and
 * its change handler moves the calendar, updates the year label, selects one month and scrolls the
 * strip to it. A culture-change event rewrites day labels and month names in the existing items.
 * The constructor needs a running Prism application whose container resolves the event aggregator
 * and the shared IoC service.
 */
using DryIoc;
using main_shared.Domain.Services;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Meldaza.Helpers;
using Meldaza.Models;
using Syncfusion.SfCalendar.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateSelectionPage : ContentPageBase
    {
        SubscriptionToken _changeCultureSubscription;
        public static readonly BindableProperty CalendarInlineEventsProperty = BindableProperty.Create(nameof(CalendarInlineEvents), typeof(CalendarEventCollection), typeof(DateSelectionPage), null, BindingMode.TwoWay);
        /// <summary>
        /// Every set from any source runs OnActualDateChanged with the new value, so this property
        /// is the one point where calendar, label and strip are synchronised.
        /// </summary>
        public static readonly BindableProperty ActualDateProperty = BindableProperty.Create(nameof(ActualDate), typeof(DateTime), typeof(DateSelectionPage), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((DateSelectionPage)b).OnActualDateChanged((DateTime)n));
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(DateSelectionPage), null, BindingMode.TwoWay);
        public static readonly BindableProperty NumberOfWeeksInViewProperty = BindableProperty.Create(nameof(NumberOfWeeksInView), typeof(int), typeof(DateSelectionPage), null, BindingMode.TwoWay);
        public static readonly BindableProperty SelectYearCommandProperty = BindableProperty.Create(nameof(SelectYearCommand), typeof(System.Windows.Input.ICommand), typeof(DateSelectionPage), null, BindingMode.TwoWay);
        /// <summary>
        /// Each change is copied straight into the calendar's HeightRequest.
        /// </summary>
        public static readonly BindableProperty CalendarHeightProperty = BindableProperty.Create(nameof(CalendarHeight), typeof(double), typeof(DateSelectionPage), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((DateSelectionPage)b).OnCalendarHeightChanged());

        /// <summary>
        /// Index i holds month i + 1, in the same order as the templates in monthStack, and later
        /// lookups by index depend on that order.
        /// </summary>
        public List<MonthItem> Months { get; private set; }

        public CalendarEventCollection CalendarInlineEvents
        {
            get => (CalendarEventCollection)GetValue(CalendarInlineEventsProperty);
            set => SetValue(CalendarInlineEventsProperty, value);
        }

        public DateTime ActualDate 
        {
            get => (DateTime)GetValue(ActualDateProperty); 
            set => SetValue(ActualDateProperty, value); 
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public int NumberOfWeeksInView
        {
            get => (int)GetValue(NumberOfWeeksInViewProperty);
            set => SetValue(NumberOfWeeksInViewProperty, value);
        }

        public System.Windows.Input.ICommand SelectYearCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(SelectYearCommandProperty);
            set => SetValue(SelectYearCommandProperty, value);
        }

        public double CalendarHeight
        {
            get => (double)GetValue(CalendarHeightProperty);
            set => SetValue(CalendarHeightProperty, value);
        }

        public DateSelectionPage()
        {
            InitializeComponent();

            var container = PrismApplicationBase.Current.Container;
            var monthsName = TextForMonth();
            var months = new List<MonthItem>();
            var command = new XCommand<MonthItem>(OnSelectionChangedCommand);
            // All templates share one command. The initial selection compares against the current
            // month formatted in the thread culture, so if that text differs from the translated
            // name, no item starts selected.
            for (int i = 0; i < monthsName.Count; i++)
            {
                MonthItem month = new MonthItem { Name = monthsName[i], IsSelected = monthsName[i] == (DateTime.Now.ToString("MMMM")) };
                var template = new MonthItemTemplate { BindingContext = month, TapCommand = command };
                months.Add(month);
                monthStack.Children.Add(template);
            }
            Months = months;
            RefreshNames();

            var options = container.Resolve<IEventAggregator>();
            // Set during construction, so it runs once per page instance. On each culture change
            // the existing MonthItem objects are renamed in place rather than rebuilt.
            _changeCultureSubscription ??= options.GetEvent<CultureChangedEvent>().Subscribe(payload => RefreshNames());
            calendar.MonthChanged += Calendar_MonthChanged;

        }

        private void OnSelectionChangedCommand(MonthItem month)
        {
            Months.ForEach(x => x.IsSelected = false);
            month.IsSelected = true;
            // The day is reset to 1, so the date is always valid. For example, if ActualDate is 15
            // July 2024 and the third item is tapped, the result is 1 March 2024. When two items
            // share a name, FindIndex returns the first one.
            ActualDate = new DateTime(ActualDate.Year, Months.FindIndex(x => x.Name == month.Name) + 1, 1);
        }

        private void RefreshNames()
        {
            // Day names begin with Sunday and are cut to their first two characters, so "Monday"
            // becomes "Mo". A name shorter than two characters would make Substring throw.
            var daysText = LanguageHelper.CurrentCulture.DateTimeFormat.DayNames;
            for (int i = 0; i < daysText.Length; i++)
            {
                daysText[i] = daysText[i].Substring(0, 2);
            }
            calendar.CustomDayLabels = daysText.ToList();

            var months = TextForMonth();
            // Assumes TextForMonth returns at least Months.Count names. Both lists come from the
            // same service, so their lengths normally match.
            for (int i = 0; i < Months.Count; i++)
            {
                Months[i].Name = months[i];
            }
        }

        private void Calendar_MonthChanged(object sender, MonthChangedEventArgs e)
        {
            // Paging the calendar writes its MoveToDate back into ActualDate, which then sets
            // MoveToDate again to the same value.
            ActualDate = calendar.MoveToDate;
        }

        private void OnActualDateChanged(DateTime newDate)
        {
            // Skips calls made before the constructor has built Months, and calls with an unset
            // default date.
            if (this.Months == null || newDate == DateTime.MinValue) return;
            calendar.MoveToDate = newDate;

            yearLabel.Text = newDate.ToString("yyyy");
            yearLabel.FontAttributes = FontAttributes.Bold;
            yearLabel.TextColor = (Xamarin.Forms.Color)Application.Current.Resources["AccentColor"];

            Months.ForEach(x => x.IsSelected = false);

            // Relies on Months holding twelve items in calendar order. For example, July (month 7)
            // maps to Months[6].
            var month = Months[newDate.Month - 1];
            month.IsSelected = true;

            ScrollToMonth(month);
        }

        private void OnCalendarHeightChanged()
        {
            calendar.HeightRequest = CalendarHeight;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Runs again after layout so that ScrollToMonth can see the real item widths it needs.
            if (width > 0)
            {
                OnActualDateChanged(ActualDate);
            }
        }

        void ScrollToMonth(MonthItem month)
        {
            var xPosition = 0.0;
            // Adds up the widths of the items before the target. With widths 80 and 90, the third
            // month scrolls to x = 170. If the month is not found, the offset is the full strip
            // width.
            for (int i = 0; i < monthStack.Children.Count; i++)
            {
                var stackItem = monthStack.Children[i];
                if (stackItem.BindingContext == month)
                    break;

                // An item that is not yet measured makes the offset unknown, so scrolling is
                // abandoned here and the next OnSizeAllocated tries again.
                if (stackItem.Width <= 0)
                    return;

                xPosition += stackItem.Width;
            }
            // The animated scroll is started but not awaited.
            monthScroll.ScrollToAsync(xPosition ,0, true);
        }

        List<string> TextForMonth()
        {
            var months = new List<string>();

            var container = PrismApplicationBase.Current.Container;
            var service = container.Resolve<ISharedIOCContainerService>();
            // When no translation service is registered, an empty list is returned, and no month
            // items are created.
            if (service.PlatformContainer.IsRegistered<ISharedTranslationService>())
            {
                var translation = service.PlatformContainer.Resolve<ISharedTranslationService>();
                // The switch maps i = 1..12 onto the matching translated properties, which keeps
                // the list in January-to-December order.
                for (int i = 1; i < 13; i++)
                {
                    switch (i)
                    {
                        case 1:
                            months.Add(translation.JanuaryText);
                            break;
                        case 2:
                            months.Add(translation.FebruaryText);
                            break;
                        case 3:
                            months.Add(translation.MarchText);
                            break;
                        case 4:
                            months.Add(translation.AprilText);
                            break;
                        case 5:
                            months.Add(translation.MayText);
                            break;
                        case 6:
                            months.Add(translation.JuneText);
                            break;
                        case 7:
                            months.Add(translation.JulyText);
                            break;
                        case 8:
                            months.Add(translation.AugustText);
                            break;
                        case 9:
                            months.Add(translation.SeptemberText);
                            break;
                        case 10:
                            months.Add(translation.OctoberText);
                            break;
                        case 11:
                            months.Add(translation.NovemberText);
                            break;
                        case 12:
                            months.Add(translation.DecemberText);
                            break;
                    }
                }
            }
            
            return months;

        }
    }
}
