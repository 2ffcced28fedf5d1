// Stand-in for Xamarin.Forms' Android platform (Forms.Init and the renderers): a headless
// Device.PlatformServices and ISystemResourcesProvider, and the UI thread as a loop with its own
// SynchronizationContext, so continuations, Device.BeginInvokeOnMainThread, timers and the failures
// of async void methods all land on it.
using System.Collections.Concurrent;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Meldaza.Host
{
    /// <summary>The UI thread: whoever calls Run. Work posted from any thread runs here, one at a time.</summary>
    public sealed class UiLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback callback, object state)> _queue = new();
        public readonly int ThreadId = Environment.CurrentManagedThreadId;
        public DateTime LastWork { get; private set; } = DateTime.UtcNow;
        public Action<Exception> OnError = e => Console.WriteLine("[error] " + e);
        /// <summary>The state of an animation frame: frames run but are no work (a page may fade a label forever).</summary>
        public static readonly object Frame = new object();

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == ThreadId) { d(state); return; }
            var done = new TaskCompletionSource();
            Post(_ => { try { d(state); } finally { done.SetResult(); } }, null);
            done.Task.Wait();
        }

        /// <summary>Runs posted work until done() holds or the timeout passes; true when done() holds.</summary>
        public bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            SetSynchronizationContext(this);
            var end = DateTime.UtcNow + timeout;
            bool finished;
            while (!(finished = done()) && DateTime.UtcNow < end)
            {
                if (!_queue.TryTake(out var work, 10)) continue;
                var frame = work.state == Frame;
                if (!frame) LastWork = DateTime.UtcNow;
                try { work.callback(work.state); } catch (Exception e) { OnError(e); }
                if (!frame) LastWork = DateTime.UtcNow;
            }
            return finished;
        }

        /// <summary>Runs posted work until none has come for `quiet` (or `max` passes).</summary>
        public void RunUntilIdle(TimeSpan quiet, TimeSpan max)
        {
            LastWork = DateTime.UtcNow;
            RunUntil(() => DateTime.UtcNow - LastWork >= quiet && _queue.All(w => w.state == Frame), max);
        }
    }

    internal sealed class LoopTicker : Ticker
    {
        private readonly UiLoop _loop;
        private Timer _timer;
        public LoopTicker(UiLoop loop) => _loop = loop;
        protected override void EnableTimer() => _timer = new Timer(_ => _loop.Post(__ => SendSignals(), UiLoop.Frame), null, 16, 16);
        protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
    }

    internal sealed class HeadlessPlatformServices : IPlatformServices
    {
        private readonly UiLoop _loop;
        public HeadlessPlatformServices(UiLoop loop) => _loop = loop;

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        // The app takes the branches it takes on the phone.
        public string RuntimePlatform => Device.Android;
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Caption => 12, NamedSize.Title => 24, NamedSize.Subtitle => 20, NamedSize.Header => 96, _ => 14
        };
        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _loop.ThreadId;
        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }
        public Ticker CreateTicker() => new LoopTicker(_loop);
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(Math.Min(widthConstraint, 100), 20));
        public Color GetNamedColor(string name) => Color.Default;
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.WriteLine("[device] open " + uri);
        public void QuitApplication() { }
    }

    internal sealed class NoSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    internal sealed class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new(1080, 1920);
        public override Size ScaledScreenSize => new(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>What Forms.Init(activity, bundle) does on the phone; call it on the thread that runs the loop.</summary>
    public static class HeadlessForms
    {
        public static UiLoop Loop { get; private set; }

        public static void Init()
        {
            Loop = new UiLoop();
            SynchronizationContext.SetSynchronizationContext(Loop);
            Device.PlatformServices = new HeadlessPlatformServices(Loop);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, NoSystemResources>();
        }
    }
}
