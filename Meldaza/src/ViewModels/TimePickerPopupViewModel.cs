/*
 * Backs a time-picker popup whose SelectedHours collection holds the picker's column values as
 * two-digit strings. Two entries mean hours and minutes; four mean start hours, start minutes, end
 * hours and end minutes. Each new collection is checked by Validate, which pushes the end past the
 * start or caps it at midnight and then puts a corrected collection back. OK parses the first two
 * entries into a TimeSpan result, and Cancel closes with null.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    public class TimePickerPopupViewModel : BlockingBase
    {
        /// <summary>
        /// Serves both as the number of minutes per hour in the conversions and as the start-to-end
        /// gap that Validate sets when the end does not follow the start.
        /// </summary>
        public const int DefaultTimeIntervalInMinutes = 60;
        private ObservableCollection<object> _selectedHours;

        public TimePickerPopupViewModel(PopupHelper<TimeSpan?> helper)
        {
            PopupHelper = helper;

            OkCommand = new XCommand(OnOkCommand);

            CancelCommand = new XCommand(OnCancelCommand);
        }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        public void Initialize(TimeSpan time)
        {
            // Uses the D2 format, so 9:05 becomes "09" and "05", matching the strings the other
            // methods parse back.
            SelectedHours = new ObservableCollection<object>
            {
                time.Hours.ToString("D2"),
                time.Minutes.ToString("D2"),
            };
        }

        public bool AreHoursSelected => SelectedHours is not null;

        public ObservableCollection<object> SelectedHours
        {
            get { return _selectedHours; }
            set
            {
                if (SetProperty(ref _selectedHours, value))
                {
                    Validate();
                }
            }
        }

        private PopupHelper<TimeSpan?> PopupHelper { get; }

        private async Task OnOkCommand()
        {
            var dt = DateTime.Now;

            var startHours = int.Parse(SelectedHours[0].ToString());

            var startMins = int.Parse(SelectedHours[1].ToString());

            // The days component is today's day of the month, so picking 09:15 on the 5th gives
            // 5.09:15:00.
            var result = new TimeSpan(dt.Day, startHours, startMins, 0);

            await PopupHelper.ClosePopupAsync(result);
        }

        private async Task OnCancelCommand()
        {
            await PopupHelper.ClosePopupAsync(null);
        }

        private void Validate()
        {
            // Times are compared as minutes since midnight. A collection with fewer than four
            // entries skips validation entirely.
            if (SelectedHours is not null && SelectedHours.Count >= 4)
            {
                var startHours = int.Parse(SelectedHours[0].ToString());
                var startMins = int.Parse(SelectedHours[1].ToString());
                var endHours = int.Parse(SelectedHours[2].ToString());
                var endMins = int.Parse(SelectedHours[3].ToString());

                var start = startHours * DefaultTimeIntervalInMinutes + startMins;
                var end = endHours * DefaultTimeIntervalInMinutes + endMins;

                if (start >= end)
                {
                    // If the diff time of end to start is lower than DefaultTimeIntervalInMinutes return end at Midnight
                    if (24 * DefaultTimeIntervalInMinutes - start > DefaultTimeIntervalInMinutes)
                    {
                        // Example: start 10:30 (630) with end 10:00 (600) gives end 690, which is
                        // 11:30. Start 23:30 (1410) leaves only 30 minutes, so the end becomes
                        // 1440, shown as 24:00.
                        end = start + DefaultTimeIntervalInMinutes;
                    }
                    else
                    {
                        end = 24 * DefaultTimeIntervalInMinutes;
                    }

                    var startResult = ConvertToString(start);
                    var startHoursResult = startResult.Item1;
                    var startMinsResult = startResult.Item2;
                    var endResult = ConvertToString(end);
                    var endHoursResult = endResult.Item1;
                    var endMinsResult = endResult.Item2;
                    // The replacement is posted to the main thread instead of being assigned
                    // inline, so it runs after the current setter returns. The new values satisfy
                    // start < end <= 1440, so the Validate call it triggers changes nothing
                    // further.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SelectedHours = new ObservableCollection<object>
                        {
                            startHoursResult,
                            startMinsResult,
                            endHoursResult,
                            endMinsResult,
                        };
                    });
                }
                else if (end > 24 * DefaultTimeIntervalInMinutes)
                {
                    // An end later than 24:00 is capped at 1440 minutes, and the start is kept as
                    // it was.
                    end = 24 * DefaultTimeIntervalInMinutes;
                    var startResult = ConvertToString(start);
                    var startHoursResult = startResult.Item1;
                    var startMinsResult = startResult.Item2;
                    var endResult = ConvertToString(end);
                    var endHoursResult = endResult.Item1;
                    var endMinsResult = endResult.Item2;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SelectedHours = new ObservableCollection<object>
                        {
                            startHoursResult,
                            startMinsResult,
                            endHoursResult,
                            endMinsResult,
                        };
                    });
                }
            }
        }

        private (string, string) ConvertToString(int totalMins)
        {
            // Splits the minutes into whole hours and the remainder, both as two-digit strings:
            // 690 gives ("11", "30") and 1440 gives ("24", "00").
            var hours = (totalMins / DefaultTimeIntervalInMinutes).ToString("D2");
            var mins = (totalMins % DefaultTimeIntervalInMinutes).ToString("D2");
            return (hours, mins);
        }
    }
}
