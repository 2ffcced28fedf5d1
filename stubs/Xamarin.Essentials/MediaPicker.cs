// Stand-in for Xamarin.Essentials MediaPicker: the NuGet build throws on this platform. The photo
// gallery is a folder the host names in MELDAZA_PICK_DIR (else pick-inbox under the app's data
// folder): each pick takes its files in name order, each once a run; none left means the user
// cancelled (null).
namespace Xamarin.Essentials
{
    public class FileResult
    {
        public FileResult(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public static class MediaPicker
    {
        private static readonly HashSet<string> Picked = new HashSet<string>();

        public static Task<FileResult> PickPhotoAsync()
        {
            var dir = Environment.GetEnvironmentVariable("MELDAZA_PICK_DIR");
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(FileSystem.AppDataDirectory, "pick-inbox");
            }

            lock (Picked)
            {
                var next = Directory.Exists(dir)
                    ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => !Picked.Contains(f))
                    : null;
                if (next == null)
                {
                    return Task.FromResult<FileResult>(null);
                }
                Picked.Add(next);
                return Task.FromResult(new FileResult(next));
            }
        }
    }
}
