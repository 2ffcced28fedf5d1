/*
 * A reminder on a home item: the reminder and item ids, a title, the optional item type, color and
 * reminder date, and a page number.
 */
using main_shared.ModelsDTO.Attributes;
using System;

namespace main_shared.ModelsDTO.Notification
{
    public class ReminderNotificationDTO
    {
        public string ReminderId { get; set; }

        public string Title { get; set; }

        public HomeItemType? ItemTypeDef { get; set; }

        public string HomeItemId { get; set; }

        public int? ColorValue { get; set; }

        public DateTimeOffset? ReminderDate { get; set; }

        public int PageNumber {get; set; }
    }
}
