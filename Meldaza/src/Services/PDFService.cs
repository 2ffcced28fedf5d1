using System.IO;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Xamarin.Essentials;

namespace Meldaza.Services
{
    /// <summary>
    /// Exports prepared pages as a PDF: one page a page image (each image of ListImageName, from
    /// ExportDirectoryPath, fitted to the page with its proportions kept), written to
    /// "Title.pdf" in that folder, then handed to the system's share sheet.
    /// </summary>
    public class PDFService : IPDFService
    {
        public async Task ExportAsync(PDFContentDTO content)
        {
            var path = Path.Combine(content.ExportDirectoryPath, $"{content.Title}.pdf");
            var document = new PdfDocument();
            foreach (var imageName in content.ListImageName)
            {
                using (var imageStream = File.OpenRead(Path.Combine(content.ExportDirectoryPath, imageName)))
                {
                    var image = new PdfBitmap(imageStream);
                    var page = document.Pages.Add();
                    var size = page.GetClientSize();
                    var scale = System.Math.Min(size.Width / image.Width, size.Height / image.Height);
                    page.Graphics.DrawImage(image, 0, 0, image.Width * scale, image.Height * scale);
                }
            }

            using (var output = File.Create(path))
            {
                document.Save(output);
            }
            document.Close(true);

            await Share.RequestAsync(new ShareFileRequest
            {
                Title = content.Title,
                File = new ShareFile(path, "application/pdf")
            });
        }
    }
}
