namespace Meldaza
{
	using System.IO;
	using System.Threading.Tasks;
	using Xamarin.Essentials;

	/// <summary>
	/// The device's file tools: cache files (in the temporary folder, the app's cache) and their
	/// share to other apps.
	/// </summary>
	public static class PlatformSpecificTools
	{
		/// <summary>
		/// Hands the image file to the device's share; false when there is no such file.
		/// </summary>
		public static async Task<bool> ShareImage(string path, string title)
		{
			if (!File.Exists(path))
			{
				return false;
			}

			var contentType = Path.GetExtension(path) == "." + AppConstants.EditPreviewImageFormat.PNG ? "image/png" : "image/jpeg";
			await Share.RequestAsync(new ShareFileRequest
			{
				Title = title,
				File = new ShareFile(path, contentType)
			});
			return true;
		}

		/// <summary>
		/// Deletes a file of the cache folder, by its name or full path.
		/// </summary>
		public static void DeleteCacheFile(string path)
		{
			var fullPath = Path.Combine(Path.GetTempPath(), path);
			if (File.Exists(fullPath))
			{
				File.Delete(fullPath);
			}
		}
	}

	public static class AppConstants
	{
		/// <summary>
		/// The file extensions of the images written for a preview or a share.
		/// </summary>
		public static class EditPreviewImageFormat
		{
			public const string JPEG = "jpg";
			public const string PNG = "png";
		}
	}
}
