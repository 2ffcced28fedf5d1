/*
 * Shared note entry that adds only a title to the base sharing fields.
 */
using Newtonsoft.Json;

namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingNote : JsonSharingBase
    {
        public string Title { get; set; }
    }
}
