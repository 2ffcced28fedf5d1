/*
 * Stored search: a keyword string plus an optional date window, keyed by a string id and stamped
 * with a creation time and an optional update time.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace sync_shared.Domain.Models.Base
{
    public class SearchQuery
    {
        /// <summary>
        /// Thirty-six characters fits a GUID in its hyphenated text form.
        /// </summary>
        [Required]
        [Key]
        [StringLength(36)]
        public string SearchQueryId { get; set; }

        /// <summary>
        /// Creation date time of the search query
        /// </summary>
        [Required]
        public DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// Last update of the search query.
        /// </summary>
        [DefaultValue(null)]
        public Nullable<DateTimeOffset> UpdatedAt { get; set; }

        public string Keywords { get; set; }

        public Nullable<DateTimeOffset> StartDateRange { get; set; }

        public Nullable<DateTimeOffset> EndDateRange { get; set; }

        /// <summary>
        /// A null source leaves every property at its default; otherwise all six properties are
        /// copied one by one, so a new property must be added here too.
        /// </summary>
        public SearchQuery(SearchQuery dto)
        {
            if (dto == null)
            {
                return;
            }
            SearchQueryId = dto.SearchQueryId;
            CreatedAt = dto.CreatedAt;
            UpdatedAt = dto.UpdatedAt;
            Keywords = dto.Keywords;
            StartDateRange = dto.StartDateRange;
            EndDateRange = dto.EndDateRange;
        }

        public SearchQuery()
        {
        }
    }
}
