using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using sync_shared.Domain.Models.Attributes;

namespace sync_shared.Domain.Models.Base
{
    /// <summary>
    /// TrackOperation is the journal for operations done on table rows
    /// </summary>
    public class TrackOperation
    {
        #region Table Maintenance properties

        /// <summary>
        /// Primary key of the journal entry. The 36-character limit fits a GUID in its hyphenated
        /// string form.
        /// </summary>
        [Required]
        [Key]
        [StringLength(36)]
        public string Id { get; set; } // Track Guid

        [Required]
        public DateTimeOffset CreationAt { get; set; } // Creation date

        /// <summary>
        /// Id of the row the operation touched. The 36-character limit means item ids must also be
        /// GUID-sized strings.
        /// </summary>
        [Required]
        [StringLength(36)]
        public string ItemId { get; set; } // Item id in table

        /// <summary>
        /// OP_UNKNOW is the first enum member, so an entry whose operation was never set stores 0.
        /// </summary>
        [Required]
        [DefaultValue(OperationType.OP_UNKNOW)]
        public OperationType OpType { get; set; } // Operation on row

        /// <summary>
        /// Must fit in 20 characters and uses the same length as TrackTable.TableName, so the two
        /// tables can be joined on it.
        /// </summary>
        [Required]
        [StringLength(20)]
        public string TableName { get; set; } // Table name

        #endregion

        #region Extra Tracking properties for Backend

        /// <summary>
        /// Stays null until the backend records a push for this entry.
        /// </summary>
        [DefaultValue(null)]
        public Nullable<DateTimeOffset> PushedAt { get; set; } // Date when we received an update

        #endregion
        #region Extra Tracking properties for Client

        /// <summary>
        /// Defaults to 0 when no HTTP response has been recorded.
        /// </summary>
        public int StatusCode { get; set; } // http error code

        [StringLength(50)]
        [DefaultValue(null)]
        public string Error { get; set; } // Error message

        #endregion
    }
}
