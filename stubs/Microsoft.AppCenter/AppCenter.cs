// Stand-in for Microsoft.AppCenter and its Crashes service (AppCenter.Start, Crashes.SetEnabledAsync, Crashes.TrackError),
// which the app starts with its placeholder secrets. There is no crash service to report to: starting
// and enabling do nothing, and an error tracked is not sent.
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static Task SetEnabledAsync(bool enabled) => Task.CompletedTask;

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }
    }
}
