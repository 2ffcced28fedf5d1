using System.Runtime.CompilerServices;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using sync_shared.Domain.Models.Attributes;

namespace sync_shared.Domain.Models.Base
{
    /// <summary>
    /// Application Settings class.
    /// note : You can use any name you want but all the fields have to match with your cloud implementation
    /// ex: SharingDocument is for the note page sharing
    /// </summary>
    public class Setting
    {
        #region Domain properties

        /// <summary>
        /// Primary key of the setting. It holds at most 100 characters and must match the key name
        /// used by the cloud implementation.
        /// </summary>
        [Required]
        [Key]
        [StringLength(100)]
        public string KeyId { get; set; }

        /// <summary>
        /// Creation date time of the setting
        /// </summary>
        [Required]
        public DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// Last update of the setting.
        /// </summary>
        [DefaultValue(null)]
        public Nullable<DateTimeOffset> UpdatedAt { get; set; }

        /// <summary>
        /// Required and at most 200 characters, so any value stored here must fit within that
        /// length.
        /// </summary>
        [Required]
        [StringLength(200)]
        public string KeyValue { get; set; }

        #region Cloud variables

        /// <summary>
        /// Records the last cloud operation applied to this setting. Being the first enum member,
        /// CLOUD_UNKNOW is also what a new instance holds.
        /// </summary>
        [DefaultValue(CloudOperationType.CLOUD_UNKNOW)]
        public CloudOperationType CloudOpType { get; set; } // Last cloud operation on track table
        [DefaultValue(CloudErrorType.CLOUD_NO_ERROR)]
        public CloudErrorType CloudErrType { get; set; } // Last Error (see DBConstants)

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Copy constructor. A null source returns early and leaves every property at its default,
        /// with null keys and a zero CreatedAt.
        /// </summary>
        public Setting(Setting dto)
        {
            if (dto == null)
            {
                return;
            }
            KeyId = dto.KeyId;
            CreatedAt = dto.CreatedAt;
            UpdatedAt = dto.UpdatedAt;
            KeyValue = dto.KeyValue;
            CloudOpType = dto.CloudOpType;
            CloudErrType = dto.CloudErrType;
        }

        /// <summary>
        /// Parameterless constructor needed by Entity Framework Core and by JSON deserialization.
        /// </summary>
        public Setting()
        {
        }
        #endregion
    }
}
