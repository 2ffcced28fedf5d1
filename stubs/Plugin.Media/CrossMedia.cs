// Stand-in for Xam.Plugin.Media (CrossMedia.Current, MediaFile, StoreCameraMediaOptions,
// MediaPermissionException), which NuGet does not serve here. The camera is the same folder of
// photos as the gallery (the Xamarin.Essentials stand-in's MediaPicker, MELDAZA_PICK_DIR): taking
// a photo takes its next file, and none left means the user cancelled (null).
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }

    public class MediaPermissionException : Exception
    {
        public MediaPermissionException(string message) : base(message) { }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FolderCamera();

        private sealed class FolderCamera : IMedia
        {
            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var photo = await MediaPicker.PickPhotoAsync();
                return photo == null ? null : new MediaFile(photo.FullPath);
            }
        }
    }
}
