/*
 * LocalNotification is a stored record of an on-device notification: its text, type, alarm date,
 * optional linked alert and sound choice. Two flags track whether the alarm has been set and
 * whether it has been notified. The copy constructor clones a record field by field.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using sync_shared.Domain.Models.Attributes;

namespace sync_shared.Domain.Models.Base
{
    public class LocalNotification
    {
        [Required]
        [StringLength(36)]
        [Key]
        public string Id { get; set; }

        [Required]
        public DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// UpdatedAt stays null until the notification is changed after creation.
        /// </summary>
        [DefaultValue(null)]
        public DateTimeOffset? UpdatedAt { get; set; }

        /// <summary>
        /// The title is capped at 100 characters and the message, below, at 200.
        /// </summary>
        [MaxLength(100)]
        public string Title { get; set; }

        [MaxLength(200)]
        public string Message { get; set; }

        /// <summary>
        /// Type defaults to Alert when not given.
        /// </summary>
        [DefaultValue(LocalNotificationType.Alert)]
        public LocalNotificationType Type { get; set; }

        [Required]
        public DateTimeOffset AlarmDate { get; set; }

        /// <summary>
        /// AlertId is not required, so a notification may exist with no linked alert; when present
        /// it is limited to 36 characters.
        /// </summary>
        [StringLength(36)]
        public string AlertId { get; set; }

        /// <summary>
        /// AlertSound is the only flag here that defaults to true; IsAlarmSet and IsAlarmNotified
        /// below both start false.
        /// </summary>
        [DefaultValue(true)]
        public bool AlertSound { get; set; }

        [DefaultValue(false)]
        public bool IsAlarmSet { get; set; }

        [DefaultValue(false)]
        public bool IsAlarmNotified { get; set; }

        /// <summary>
        /// MessageId is an integer defaulting to 0, separate from the string Id key.
        /// </summary>
        [DefaultValue(0)]
        public int MessageId { get; set; }

        public LocalNotification() { }
        /// <summary>
        /// Copies all twelve properties from the source notification. A null source returns early,
        /// leaving defaults.
        /// </summary>
        public LocalNotification(LocalNotification dto)
        {
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreatedAt = dto.CreatedAt;
            UpdatedAt = dto.UpdatedAt;
            Title = dto.Title;
            Message = dto.Message;
            Type = dto.Type;
            AlarmDate = dto.AlarmDate;
            AlertId = dto.AlertId;
            AlertSound = dto.AlertSound;
            IsAlarmSet = dto.IsAlarmSet;
            IsAlarmNotified = dto.IsAlarmNotified;
            MessageId = dto.MessageId;
        }
    }
}
