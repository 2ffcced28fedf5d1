// Stand-in for FFImageLoading's Forms image view (CachedImage) and the transformation contract,
// which NuGet does not serve here. The view is Forms' Image, which loads its source itself; the
// transformations a page gives it are held for the drawing, which there is none of.
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();
    }
}
