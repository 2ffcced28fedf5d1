/*
 * Sharing data of a card: the common sharing fields plus a title.
 */
using main_shared.Domain.Models.Sharing;

namespace main_shared.Domain.Models
{
    public class JsonSharingCard : JsonSharingBase
    {
        public string Title { get; set; }
    }
}
