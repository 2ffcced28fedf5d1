/*
 * image_page_add payload: Note, IndexCard and Image flags plus a page count, all copied from the
 * caller.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class ImageOrPageAddEvent : BaseEvent
    {
        public bool Note { get; set; }
        public bool IndexCard { get; set; }
        public bool Image { get; set; }
        public int NbOfPages { get; set; }
    }
}
