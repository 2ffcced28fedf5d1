/*
 * Contract to export a PDFContentDTO, with a task that completes when exporting ends.
 */
using main_shared.ModelsDTO;
using System.Threading.Tasks;

namespace Meldaza.Services
{
    public interface IPDFService
    {
        Task ExportAsync(PDFContentDTO content);
    }
}
