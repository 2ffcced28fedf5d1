/*
 * Card page type that adds an image blob reference and a sort position to the base page fields.
 */
using Newtonsoft.Json;

namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingCardPage : JsonSharingPageBase
    {
        public string BlobImageId { get; set; }
        public int SortOrder { get; set; }
    }
}
