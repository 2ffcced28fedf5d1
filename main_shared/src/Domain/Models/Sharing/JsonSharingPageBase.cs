/*
 * Page size, paper and orientation fields inherited by the card, note and flash card page types.
 */
using Newtonsoft.Json;

namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingPageBase
    {
        /// <summary>
        /// Nullable, so a page can have no identifier.
        /// </summary>
        public int? PageId { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int PaperId { get; set; }
        public bool LandscapeMode { get; set; }
    }
}
