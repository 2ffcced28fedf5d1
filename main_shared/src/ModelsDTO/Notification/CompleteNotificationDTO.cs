/*
 * Gathers every notification kind into one result: news, reminders, scans, contact sharings and
 * document sharings, each in its own sequence.
 */
using System.Collections.Generic;

namespace main_shared.ModelsDTO.Notification
{
	public class CompleteNotificationDTO
	{
		public IEnumerable<NewsNotificationDTO> listNewsNotification { get; set; }
		public IEnumerable<ReminderNotificationDTO> listReminderNotification { get; set; }
		public IEnumerable<ScanNotificationDTO> listScanNotification { get; set; }
		public IEnumerable<SharingContactNotificationDTO> listSharingContactNotification { get; set; }
		public IEnumerable<SharingDocumentNotificationDTO> listSharingDocumentlNotification { get; set; }
	}
}
