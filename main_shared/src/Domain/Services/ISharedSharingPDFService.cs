/*
 * Declares PDF preparation for a note, card or flashcard by id, each returning a PDFContentDTO.
 * The token defaults to CancellationToken.None, and only notes and cards take the annotated flag.
 */
using main_shared.ModelsDTO;
using System.Threading;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedSharingPDFService
    {

        Task<PDFContentDTO> PreparePDFContentForNote(string noteId, bool annotated, CancellationToken token = default(CancellationToken));
        Task<PDFContentDTO> PreparePDFContentForCard(string cardId, bool annotated, CancellationToken token = default(CancellationToken));
        Task<PDFContentDTO> PreparePDFContentForFlashCard(string flashCardId, CancellationToken token = default(CancellationToken));
    }
}
