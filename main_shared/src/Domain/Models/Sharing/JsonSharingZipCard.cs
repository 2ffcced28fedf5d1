/*
 * Card bundle that pairs a title with its full list of card pages.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingZipCard : JsonSharingBase
    {
        public string Title { get; set; }
        public List<JsonSharingCardPage> listPage { get; set; }
    }
}
