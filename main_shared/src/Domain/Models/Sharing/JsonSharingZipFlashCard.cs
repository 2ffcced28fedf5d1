/*
 * Flash card bundle holding its pages and a creation timestamp that keeps its offset.
 */
using System;
using System.Collections.Generic;

namespace main_shared.Domain.Models.Sharing
{
    public class JsonSharingZipFlashCard : JsonSharingBase
    {
        public List<JsonSharingFlashCardPage> ListPage { get; set; }
        public DateTimeOffset CreationDate { get; set; }
    }
}
