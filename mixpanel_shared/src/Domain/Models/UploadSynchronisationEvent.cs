/*
 * upload_synchronisation payload holding the count of remaining uploads.
 */
using mixpanel_shared.Domain.Models.Base;

namespace mixpanel_shared.Domain.Models
{
    class UploadSynchronisationEvent:BaseEvent
    {
        public int RemainingUpload { get; set; }
    }
}
