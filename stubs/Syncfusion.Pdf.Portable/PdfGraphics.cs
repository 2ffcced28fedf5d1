// Stand-in for Syncfusion's PDF drawing types (Syncfusion.Pdf.Graphics: PdfGraphics, PdfImage,
// PdfBitmap), which NuGet serves only with a paid licence. A page's graphics draw images (JPEG,
// PNG) at a place and size given in points; PDFsharp's XGraphics does the drawing.
using PdfSharp.Drawing;

namespace Syncfusion.Pdf.Graphics
{
    public abstract class PdfImage
    {
        internal PdfImage(XImage image) => Image = image;

        internal XImage Image { get; }

        /// <summary>Width in pixels.</summary>
        public int Width => Image.PixelWidth;

        /// <summary>Height in pixels.</summary>
        public int Height => Image.PixelHeight;
    }

    public class PdfBitmap : PdfImage
    {
        public PdfBitmap(Stream stream) : base(XImage.FromStream(Copy(stream)))
        {
        }

        private static MemoryStream Copy(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            return copy;
        }
    }

    public class PdfGraphics
    {
        private readonly PdfSharp.Pdf.PdfPage _page;
        private XGraphics _graphics;

        internal PdfGraphics(PdfSharp.Pdf.PdfPage page) => _page = page;

        public void DrawImage(PdfImage image, float x, float y, float width, float height)
        {
            _graphics ??= XGraphics.FromPdfPage(_page);
            _graphics.DrawImage(image.Image, x, y, width, height);
        }

        // The drawing is written into the page when its XGraphics is disposed.
        internal void End()
        {
            _graphics?.Dispose();
            _graphics = null;
        }
    }
}
