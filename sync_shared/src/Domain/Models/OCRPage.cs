/*
 * Creates a local OCR page entity from the server DTO it derives from, copying the recognised
 * text, its type and the box edges.
 */
namespace sync_shared.Domain.Models
{
    public class OCRPage : global::sync_shared.Services.OpenAPI.v1.OCRPageDTO
    {
        public OCRPage() { }

        /// <summary>
        /// Null dto leaves the box coordinates at default values.
        /// </summary>
        public OCRPage(global::sync_shared.Services.OpenAPI.v1.OCRPageDTO dto)
        {
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            OcrValue = dto.OcrValue;
            OcrValidated = dto.OcrValidated;
            OcrType = dto.OcrType;
            // Box edges are copied as given; nothing here checks that Left does not exceed Right
            // or Top does not exceed Bottom.
            Left = dto.Left;
            Top = dto.Top;
            Right = dto.Right;
            Bottom = dto.Bottom;
        }
    }
}
