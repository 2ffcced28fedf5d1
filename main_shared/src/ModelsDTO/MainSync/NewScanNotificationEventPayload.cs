using main_shared.ModelsDTO.Attributes;

namespace main_shared.ModelsDTO.MainSync
{
	/// <summary>
	/// Published when scanned pages were stored: the folder they went to, its title and kind.
	/// </summary>
	public class NewScanNotificationEventPayload
	{
		public string FolderID { get; }
		public string Title { get; }
		public HomeItemType Type { get; }

		public NewScanNotificationEventPayload(string folderID, string title, HomeItemType type)
		{
			FolderID = folderID;
			Title = title;
			Type = type;
		}
	}
}
