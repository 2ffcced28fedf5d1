using System.Linq;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Models;
using Xamarin.Forms;

namespace Meldaza.Helpers
{
    /// <summary>
    /// The colour chips of folders and events: the palette of main_shared's colour ids
    /// (SpecialColorType.OxColorsMapping), and the colour an event is drawn in.
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// Every palette colour; with withNoColor a first chip of no colour (null) is added.
        /// </summary>
        public static ColorItem[] GetColors(bool withNoColor)
        {
            var colors = SpecialColorType.OxColorsMapping.Keys.Select(id => new ColorItem { ColorValue = (int)id });
            return (withNoColor ? new[] { new ColorItem() }.Concat(colors) : colors).ToArray();
        }

        public static ColorItem[] GetCalendarEventColors()
        {
            return GetColors(false);
        }

        /// <summary>
        /// The palette colour of the id; no colour or an unknown id gives the calendar's event colour.
        /// </summary>
        public static Color GetEventColor(int? colorValue)
        {
            var color = SpecialColorType.GetOxTagColor(colorValue);
            if (color != null)
            {
                return Color.FromRgb(color.R, color.G, color.B);
            }

            return Application.Current?.Resources.TryGetValue("CalendarDayWithEventColor", out var value) == true
                ? (Color)value
                : Color.FromHex("#2F80ED");
        }
    }
}
