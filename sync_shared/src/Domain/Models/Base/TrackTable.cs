using sync_shared.Domain.Models.Attributes;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace sync_shared.Domain.Models.Base
{
    /// <summary>
    /// One tracking row per table. Because TableName alone is the key, only the latest item and
    /// operation for each table is kept.
    /// </summary>
    public class TrackTable
    {
        #region Table properties

        [Required]
        [Key]
        [StringLength(20)]
        public string TableName { get; set; } // Table name

        [Required]
        [StringLength(36)]
        public string ItemId { get; set; } // Primary ID of the table

        [Required]
        [DefaultValue(OperationType.OP_UNKNOW)]
        public OperationType OpType { get; set; } // Operation on row

        /// <summary>
        /// The property is not nullable, so this default has no effect and an unset value reads as
        /// DateTimeOffset.MinValue.
        /// </summary>
        [DefaultValue(null)]
        public DateTimeOffset UpdatedAt { get; set; } // Date when we received an update

        #endregion

        #region Statistics properties

        /// <summary>
        /// Counters that are only ever increased, with no reset shown here.
        /// </summary>
        public int NbOfPushed { get; set; } // Statistical counter
        public int NbOfPulled { get; set; } // Statistical counter

        [StringLength(50)]
        [DefaultValue(null)]
        public string Error { get; set; } // Error message

        #endregion

        #region Client tracking properties

        /// <summary>
        /// Not nullable, so a table that was never synchronized reads as DateTimeOffset.MinValue
        /// rather than null.
        /// </summary>
        [DefaultValue(null)]
        public DateTimeOffset SynchronizedAt { get; set; } // Date when an operation has been done with the server

        #endregion

        #region Constructors

        public TrackTable()
        {
        }
        #endregion
    }
}
