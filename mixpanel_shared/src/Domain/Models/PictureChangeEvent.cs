/*
 * picture_change payload; Avatar is the caller's avatar flag, copied unchanged.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class PictureChangeEvent:BaseEvent
    {
        public bool Avatar { get; set; }
    }
}
