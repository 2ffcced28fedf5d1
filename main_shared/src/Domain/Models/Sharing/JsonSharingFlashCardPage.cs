/*
 * Flash card page type that adds a back-side flag and an image blob reference to the base page
 * fields.
 */
namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingFlashCardPage : JsonSharingPageBase
    {
        public bool IsBack { get; set; }
        public string BlobImageId { get; set; }
    }
}
