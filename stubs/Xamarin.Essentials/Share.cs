// Stand-in for Xamarin.Essentials Share, Clipboard and Launcher: the NuGet build throws on this
// platform. There is no other app to hand things to: what is shared and what is opened is recorded,
// so a run (the console host) can show it; the clipboard is held in memory, and the host sets it.
// A file shared is copied first to the folder the other app reads from (the data folder's
// "shared"), as the Android build copies it before handing it over: the app may then delete its own.
using System.Collections.Concurrent;

namespace Xamarin.Essentials
{
    public class ShareTextRequest
    {
        public string Text { get; set; }

        public string Uri { get; set; }

        public string Title { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }

        public string ContentType { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>Every share, in order: "text TEXT URI" or "file PATH TYPE TITLE".</summary>
        public static readonly ConcurrentQueue<string> Recorded = new ConcurrentQueue<string>();

        public static Task RequestAsync(ShareTextRequest request)
        {
            Recorded.Enqueue($"text {request.Text} {request.Uri}".TrimEnd());
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            var folder = Path.Combine(FileSystem.AppDataDirectory, "shared");
            Directory.CreateDirectory(folder);
            var copy = Path.Combine(folder, Path.GetFileName(request.File.FullPath));
            File.Copy(request.File.FullPath, copy, true);
            Recorded.Enqueue($"file {copy} {request.File.ContentType} {request.Title}".TrimEnd());
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        private static string _text;

        public static bool HasText => !string.IsNullOrEmpty(_text);

        public static Task<string> GetTextAsync() => Task.FromResult(_text);

        public static Task SetTextAsync(string text)
        {
            _text = text;
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        /// <summary>Every address opened, in order.</summary>
        public static readonly ConcurrentQueue<string> Recorded = new ConcurrentQueue<string>();

        public static Task OpenAsync(string uri)
        {
            Recorded.Enqueue(uri);
            return Task.CompletedTask;
        }
    }
}
