// Stand-in for the Android head's AndroidCameraPlatformService and AndroidCameraPlatformHandler
// (ICameraPlatformService): the native scanner reads the printed page codes and writes a session
// folder (oxfordtags.json and the page images). Here `scan FOLDER` hands such a folder in while the
// camera is open; it is copied to <tmp>/cache<session> with the session number set, and registered
// through RegisterNewScanPagesInDataStore as the scanner's handler does, which then tells the app
// (App.NewScanNotification) the folder the pages went to.
using System.Text.Json.Nodes;
using DryIoc;
using main_shared.Domain.Plateform;
using Meldaza.Domain.Handlers;

namespace Meldaza.Host.Platform
{
    public class FileCameraService : ICameraPlatformService
    {
        private readonly IContainer _container;
        private readonly string _tmp;
        private int _session;

        public bool IsOpen { get; private set; }

        public FileCameraService(IContainer container, string tmp)
        {
            _container = container;
            _tmp = tmp;
            Directory.CreateDirectory(tmp);
            _session = Directory.GetDirectories(tmp, "cache*").Length;
        }

        public string LibraryVersion() => "headless";

        public bool IsCameraReady() => true;

        // The words feed the scanner's handwriting dictionary; there is no handwriting reading here.
        public Task<bool> OpenCameraViewOnToAsync(IEnumerable<string> listNewWord)
        {
            IsOpen = true;
            Console.WriteLine("[camera] open: `scan FOLDER` hands in a scanned session, `back` closes it");
            return Task.FromResult(true);
        }

        public bool GetCalendarPermissionForIOS17() => true;

        /// <summary>The scanner's handler: one session of pages read by the camera.</summary>
        public async Task<bool> Scan(string folder)
        {
            if (!IsOpen) throw new InvalidOperationException("the camera is not open: the app opens it (its scan button)");
            var json = Path.Combine(folder, "oxfordtags.json");
            if (!File.Exists(json)) throw new FileNotFoundException("a scanned session holds oxfordtags.json (the page codes read) and the page images", json);
            IsOpen = false;
            var session = ++_session;
            var cache = Path.Combine(_tmp, "cache" + session);
            Directory.CreateDirectory(cache);
            foreach (var file in Directory.GetFiles(folder)) File.Copy(file, Path.Combine(cache, Path.GetFileName(file)), true);
            var tags = JsonNode.Parse(File.ReadAllText(json));
            tags["IDSession"] = session;
            File.WriteAllText(Path.Combine(cache, "oxfordtags.json"), tags.ToJsonString());
            var scanPages = _container.Resolve<IScanPagesPlatformService>();
            // On the UI loop, as the screens: the app's one database context takes one operation at a time.
            var registered = await scanPages.RegisterNewScanPagesInDataStore(session, _tmp, CancellationToken.None);
            Console.WriteLine($"[camera] session {session}: " + (registered ? "pages registered" : "the pages were not registered"));
            // The scanner's handler then tells the app where the pages went (the main page marks
            // that folder and says so).
            if (registered && Xamarin.Forms.Application.Current is App app)
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => app.NewScanNotification(scanPages.UpdatedFolderID, scanPages.UpdatedFolderTitle, scanPages.UpdatedFolderType));
            return registered;
        }

        public void Close() => IsOpen = false;
    }
}
