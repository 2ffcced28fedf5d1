/*
 * Gives the scheduler two-letter day labels from the current culture, rebuilt when the page is
 * created and whenever it appears, so a language change shows on return.
 */
using System.Linq;
using Xamarin.Forms;

namespace Meldaza
{
    public partial class CalendarSchedulerPage : ContentPageBase
    {
        public CalendarSchedulerPage()
        {
            InitializeComponent();
            RefreshNames();
            // Narrow screens, under 350 wide, get size 10 time labels.
            schedule.DayViewSettings.DayLabelSettings.TimeLabelSize = Application.Current.MainPage.Width < 350 ? 10 : 12;
        }

        protected override void OnAppearingInternal()
        {
            RefreshNames();
        }

        private void RefreshNames()
        {
            var list = LanguageHelper.CurrentCulture.DateTimeFormat.DayNames;
            for (int i = 0; i < list.Length; i++)
            {
                // A day name shorter than two characters would throw here.
                list[i] = list[i].Substring(0, 2);
            }
            calendarScheduler.CustomDayLabels = list.ToList();
        }
    }
}
