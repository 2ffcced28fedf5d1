// Stand-in for FFImageLoading's SVG views (SvgCachedImage, SvgImageSource), which NuGet does not
// serve here. An SVG source names its file and the text replacements to make in it, such as a
// colour; with no screen nothing is rasterised, and the view is the plain CachedImage (Forms' Image).
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }

    public class SvgImageSource : ImageSource
    {
        private SvgImageSource(string file, Dictionary<string, string> replaceStringMap)
        {
            File = file;
            ReplaceStringMap = replaceStringMap;
        }

        public string File { get; }

        /// <summary>Text to replace in the SVG before drawing, e.g. a colour.</summary>
        public Dictionary<string, string> ReplaceStringMap { get; set; }

        public override bool IsEmpty => string.IsNullOrEmpty(File);

        /// <summary>The vector size is for drawing, which there is none of.</summary>
        public static SvgImageSource FromFile(string file, int vectorWidth = 0, int vectorHeight = 0, bool useDipUnits = true, Dictionary<string, string> replaceStringMap = null) =>
            new SvgImageSource(file, replaceStringMap);
    }
}
