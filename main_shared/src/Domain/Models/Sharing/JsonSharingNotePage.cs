/*
 * Note page type with an image blob reference and a sort position, the same shape as the card
 * page.
 */
using Newtonsoft.Json;

namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingNotePage : JsonSharingPageBase
    {
        public string BlobImageId { get; set; }
        public int SortOrder { get; set; }
    }
}
