/*
 * Folder bundle nesting complete flash card bundles, each carrying its own pages.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingZipFlashCardFolder : JsonSharingBase
    {
        public List<JsonSharingZipFlashCard> listFlashCard { get; set; }
    }
}
