using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.Helpers
{
    /// <summary>
    /// The icons of items and avatars: an item kind's icon file ("NoteFolder.svg"), its folder
    /// colour (main_shared's FolderColor) replaced by the item's own palette colour when it has one.
    /// </summary>
    public static class SvgHelper
    {
        public static SvgImageSource CreateHomeItemSvg(HomeItemType? type, int? colorValue)
        {
            var color = SpecialColorType.GetOxTagColor(colorValue);
            var replace = color == null ? null : new Dictionary<string, string> { { ToHex(SpecialColorType.FolderColor), ToHex(color) } };
            return SvgImageSource.FromFile($"{type ?? HomeItemType.Empty}.svg", replaceStringMap: replace);
        }

        public static (SvgImageSource, string) CreateAvatarSvg(string file)
        {
            return (SvgImageSource.FromFile(file), file);
        }

        private static string ToHex(SpecialColorType color) =>
            $"#{(int)(color.R * 255):X2}{(int)(color.G * 255):X2}{(int)(color.B * 255):X2}";
    }
}
