/*
 * SearchItem is a flat result row that describes any searchable item through a TableTypeDef type,
 * with shared display fields and optional parent-folder and event links.
 */
using System;
using sync_shared.Services.OpenAPI.v1;

namespace sync_shared.Domain.Models.Search
{
    public class SearchItem
    {
        public string Id { get; set; }

        public TableTypeDef Type { get; set; }

        public string Title { get; set; }

        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        /// ColorValue is nullable, so an item without a color carries null instead of 0.
        /// </summary>
        public int? ColorValue { get; set; }

        public int PagesCount { get; set; }

        public string ParentFolderId { get; set; }

        public string NoteEventId { get; set; }
    }
}
