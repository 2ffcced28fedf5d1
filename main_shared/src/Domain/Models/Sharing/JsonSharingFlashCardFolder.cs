/*
 * Folder summary with a title and a stored flash card count.
 */
using Newtonsoft.Json;

namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingFlashCardFolder : JsonSharingBase
    {
        public string Title { get; set; }
        public int FlashCardsCount { get; set; }
    }
}
