// Stand-in for FFImageLoading's TintTransformation, which NuGet does not serve here. The tint is
// drawing only: the colour is held for a view that has no pixels to colour.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class TintTransformation : ITransformation
    {
        public string HexColor { get; set; }

        public bool EnableSolidColor { get; set; }
    }
}
