/*
 * Shared flash card entry that points to its shared document by identifier.
 */
using Newtonsoft.Json;

namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingFlashCard : JsonSharingBase
    {
        public string SharingDocumentId { get; set; }
    }
}
