// Stand-in for Syncfusion's PDF library (Syncfusion.Xamarin.Pdf: PdfDocument and its pages), which
// NuGet serves only with a paid licence. The app makes its PDFs of page images: a page is added
// for each image and the image drawn on it. PDFsharp (from NuGet) writes the file. Pages are A4,
// in points, the whole page being the client area.
using System.Drawing;
using PdfSharp;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf
{
    public class PdfDocument
    {
        private readonly PdfSharp.Pdf.PdfDocument _document = new PdfSharp.Pdf.PdfDocument();

        public PdfDocument()
        {
            Pages = new PdfPageCollection(_document);
        }

        public PdfPageCollection Pages { get; }

        /// <summary>Writes the PDF to the stream, which stays open.</summary>
        public void Save(Stream stream)
        {
            Pages.EndDrawing();
            _document.Save(stream, false);
        }

        public void Close(bool completely)
        {
            Pages.EndDrawing();
            _document.Dispose();
        }
    }

    public class PdfPageCollection
    {
        private readonly PdfSharp.Pdf.PdfDocument _document;
        private readonly List<PdfPage> _pages = new List<PdfPage>();

        internal PdfPageCollection(PdfSharp.Pdf.PdfDocument document) => _document = document;

        public int Count => _pages.Count;

        public PdfPage Add()
        {
            var page = _document.AddPage();
            page.Size = PageSize.A4;
            var added = new PdfPage(page);
            _pages.Add(added);
            return added;
        }

        internal void EndDrawing()
        {
            foreach (var page in _pages)
            {
                page.EndDrawing();
            }
        }
    }

    public class PdfPage
    {
        private readonly PdfSharp.Pdf.PdfPage _page;
        private PdfGraphics _graphics;

        internal PdfPage(PdfSharp.Pdf.PdfPage page) => _page = page;

        public PdfGraphics Graphics => _graphics ??= new PdfGraphics(_page);

        public SizeF GetClientSize() => new SizeF((float)_page.Width.Point, (float)_page.Height.Point);

        internal void EndDrawing()
        {
            _graphics?.End();
            _graphics = null;
        }
    }
}
