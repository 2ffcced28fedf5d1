using System.Linq;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
    public partial class AccountPreferencesViewModel
    {
        /// <summary>
        /// Ticks or unticks the weekday and saves the days as RemindMeToScanDays (one bit a day, in
        /// DayValues' order, bit 0 first).
        /// </summary>
        private async Task OnSelectItemCommand(DayItem item)
        {
            item.Selected = !item.Selected;
            var days = DayValues.Select((day, index) => day.Selected ? 1 << index : 0).Sum();
            await ExecuteBlocking(() => ProfileService.SetRemindMeToScanDays(days));
        }
    }
}
