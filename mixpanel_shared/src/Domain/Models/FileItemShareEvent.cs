/*
 * file_item_share payload: product type plus PDFType and JPEGType flags copied from the caller.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class FileItemShareEvent:BaseEvent
    {
        public string ProductType { get; set; }
        public bool PDFType { get; set; }
        public bool JPEGType { get; set; }
    }
}
