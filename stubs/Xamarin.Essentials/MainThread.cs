// Stand-in for Xamarin.Essentials MainThread and VersionTracking: the NuGet build throws on this
// platform. The main thread is Forms' UI loop (Device, which the host sets up); the versions seen
// are kept in Preferences, as a device keeps them.
using System.Reflection;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);

        public static Task InvokeOnMainThreadAsync(Action action) => Device.InvokeOnMainThreadAsync(action);
    }

    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";

        /// <summary>Read and updated once a run, at the first use.</summary>
        static VersionTracking()
        {
            var stored = Preferences.Get(VersionsKey, null);
            IsFirstLaunchEver = stored == null;

            // The entry program's version stands for the app's version name.
            var current = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(2) ?? "1.0";
            var versions = stored == null ? new List<string>() : stored.Split('|').ToList();
            if (!versions.Contains(current))
            {
                versions.Add(current);
                Preferences.Set(VersionsKey, string.Join("|", versions));
            }
            FirstInstalledVersion = versions[0];
        }

        public static bool IsFirstLaunchEver { get; }

        public static string FirstInstalledVersion { get; }
    }
}
