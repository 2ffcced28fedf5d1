/*
 * Backs a time-range popup that edits a start and an end as four two-digit strings (start hour,
 * start minute, end hour, end minute). It hands them back as DateTimes on today's date, or as a
 * pair of nulls on cancel. Every newly assigned SelectedHours is validated. A reversed range, or
 * one shorter than 30 minutes, gets a corrected collection posted to the main thread, which passes
 * through the setter and is validated again. With EventIsSmartMargin set, an end hour of 22 is
 * pinned to 22:00.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    public class CalendarTimePickerPopupViewModel
        : BlockingBase
    {
        public CalendarTimePickerPopupViewModel(bool eventIsSmartMargin, PopupHelper<(DateTime? From, DateTime? To)> helper){
            EventIsSmartMargin = eventIsSmartMargin;
            PopupHelper = helper;
            OkCommand = new XCommand(OnOkCommand);
            CancelCommand = new XCommand(OnCancelCommand);
        }

        /// <summary>
        /// Only the hours and minutes of from and to are kept; OK later rebuilds both on today's
        /// date.
        /// </summary>
        public void Initialize(DateTime from, DateTime to)
        {
            SelectedHours = new ObservableCollection<object>
            {
                from.Hour.ToString("D2"),
                from.Minute.ToString("D2"),
                to.Hour.ToString("D2"),
                to.Minute.ToString("D2")
            };
        }

        #region Properties
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Also serves as minutes per hour when converting between hour and minute pairs and total
        /// minutes.
        /// </summary>
        public const int DefaultTimeIntervalInMinutes = 60;
        public const int MinimumTimeIntervalInMinutes = 30;
        /// <summary>
        /// False until Initialize or the bound picker assigns SelectedHours.
        /// </summary>
        public bool AreHoursSelected => SelectedHours != null;

        private ObservableCollection<object> _selectedHours;

        public ObservableCollection<object> SelectedHours
        {
            get => _selectedHours;
            set
            {
                if (SetProperty(ref _selectedHours, value))
                {
                    // The corrected collection that Validate posts comes back through this setter,
                    // so it is checked again.
                    Validate();
                }
            }
        }
        public bool EventIsSmartMargin { get; }
        #endregion
        #region Private

        private PopupHelper<(DateTime? From, DateTime? To)> PopupHelper { get; }

        #endregion

        #region Methods

        private async Task OnOkCommand()
        {
            var now = DateTime.Now;
            int startHourIndex = Int32.Parse(SelectedHours[0].ToString());
            int startMinuteIndex = Int32.Parse(SelectedHours[1].ToString());
            int endHourIndex = Int32.Parse(SelectedHours[2].ToString());
            int endMinuteIndex = Int32.Parse(SelectedHours[3].ToString());
            // Both times use today's date, so an end earlier than the start is not moved to the
            // next day.
            DateTime chosenFrom = new DateTime(now.Year, now.Month, now.Day, startHourIndex, startMinuteIndex, 0);
            DateTime chosenTo = new DateTime(now.Year, now.Month, now.Day, endHourIndex, endMinuteIndex, 0);
            await PopupHelper.ClosePopupAsync((chosenFrom, chosenTo));
        }

        private async Task OnCancelCommand()
        {
            // The default of this tuple is (null, null).
            await PopupHelper.ClosePopupAsync(default);
        }

        private void Validate()
        {
            // With fewer than four entries nothing is checked or rewritten.
            if (SelectedHours != null && SelectedHours.Count >= 4)
            {
                //convert strings to ints in minutes
                var startHourIndex = Int32.Parse(SelectedHours[0].ToString());
                var startMinuteIndex = Int32.Parse(SelectedHours[1].ToString());
                var endHourIndex = Int32.Parse(SelectedHours[2].ToString());
                var endMinuteIndex = Int32.Parse(SelectedHours[3].ToString());

                // 09:45 becomes 9 * 60 + 45 = 585 minutes.
                var oldStartMinutesTime = startHourIndex * DefaultTimeIntervalInMinutes + startMinuteIndex;
                var oldEndMinutesTime = endHourIndex * DefaultTimeIntervalInMinutes + endMinuteIndex;
                if (oldStartMinutesTime > oldEndMinutesTime)
                {

                    // Start 22:00 (1320) leaves 120 minutes before midnight, so the end becomes
                    // 1350 (22:30). Start 23:45 (1425) leaves 15, so the end becomes 1439 (23:59).
                    if (((24 * 60) - oldStartMinutesTime) > MinimumTimeIntervalInMinutes)
                    {
                        oldEndMinutesTime = oldStartMinutesTime + MinimumTimeIntervalInMinutes;
                    }
                    else
                    {
                        oldEndMinutesTime = (24 * 60) - 1;
                    }
                    // Under smart margin an end hour of 22 becomes 22:00 (1320), and the start is
                    // pulled back if needed: start 23:00 (1380) becomes 1290 (21:30).
                    if (EventIsSmartMargin && endHourIndex == 22)
                    {
                        endMinuteIndex = 0;
                        oldEndMinutesTime = endHourIndex * DefaultTimeIntervalInMinutes + endMinuteIndex;
                        if ((oldEndMinutesTime - oldStartMinutesTime) < MinimumTimeIntervalInMinutes)
                        {
                            oldStartMinutesTime = oldEndMinutesTime - MinimumTimeIntervalInMinutes;
                        }
                    }
                    
                    var (startHours, startMins) = ConvertToString(oldStartMinutesTime);
                    var (endHours, endMins) = ConvertToString(oldEndMinutesTime);

                    // Posting to the main thread makes the picker update there, and the setter
                    // then re-runs Validate on the corrected values.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SelectedHours = new ObservableCollection<object> { startHours, startMins, endHours, endMins };
                    });
                }
                else
                {
                    // A forward range is rewritten only when it is under 30 minutes, or when smart
                    // margin meets an end of 22 with nonzero minutes.
                    if ((oldEndMinutesTime - oldStartMinutesTime) < MinimumTimeIntervalInMinutes
                        || EventIsSmartMargin && endHourIndex == 22 && endMinuteIndex > 0)
                    {

                        if (EventIsSmartMargin && endHourIndex == 22)
                        {
                            endMinuteIndex = 0;
                            oldEndMinutesTime = endHourIndex * DefaultTimeIntervalInMinutes + endMinuteIndex;
                        }

                        // When both the end and start + 30 fall before midnight, the end becomes
                        // start + 30, or 22:00 under smart margin. Otherwise it becomes 23:59.
                        if (oldEndMinutesTime < (24 * 60)
                            && ((oldStartMinutesTime + MinimumTimeIntervalInMinutes) < (24 * 60)))
                        {
                            if ((oldEndMinutesTime - oldStartMinutesTime) < MinimumTimeIntervalInMinutes)
                            {
                                if (EventIsSmartMargin && endHourIndex == 22)
                                {
                                    oldEndMinutesTime = endHourIndex * DefaultTimeIntervalInMinutes;
                                }
                                else
                                {
                                    oldEndMinutesTime = oldStartMinutesTime + MinimumTimeIntervalInMinutes;
                                }
                            }
                        }
                        else
                        {
                            oldEndMinutesTime = (24 * 60) - 1; //time is set to 23:59
                        }

                        // This guarantees 30 minutes by moving the start back. Start 23:40 (1420)
                        // gets end 1439 and then start 1409 (23:29). Under smart margin, 21:50 to
                        // 22:15 becomes 21:30 to 22:00.
                        if ((oldEndMinutesTime - oldStartMinutesTime) < MinimumTimeIntervalInMinutes)
                        {
                            oldStartMinutesTime = oldEndMinutesTime - MinimumTimeIntervalInMinutes;
                        }

                        var (startHours, startMins) = ConvertToString(oldStartMinutesTime);
                        var (endHours, endMins) = ConvertToString(oldEndMinutesTime);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            SelectedHours = new ObservableCollection<object> { startHours, startMins, endHours, endMins };
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 1350 minutes gives "22" and "30".
        /// </summary>
        private (string Hours, string Minutes) ConvertToString(int totalMins)
        {
            var hours = (totalMins / DefaultTimeIntervalInMinutes).ToString("D2");
            var mins = (totalMins % DefaultTimeIntervalInMinutes).ToString("D2");
            return (hours, mins);
        }
        #endregion
    }
}
