/*
 * Note bundle that pairs a title with its full list of note pages.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingZipNote : JsonSharingBase
    {
        public string Title { get; set; }
        public List<JsonSharingNotePage> listPage { get; set; }
    }
}
