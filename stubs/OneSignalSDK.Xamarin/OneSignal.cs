// Stand-in for the OneSignal Xamarin SDK (OneSignalSDK.Xamarin, OneSignal.Default), which NuGet does
// not serve here. Push is not rebuilt: each call is only recorded, so a run (the console host) or
// a test can see the registration, language, tags and push switch the app sets.
using System.Collections.Concurrent;

namespace OneSignalSDK.Xamarin
{
    public class OneSignal
    {
        public static OneSignal Default { get; } = new OneSignal();

        /// <summary>Every call made, in order.</summary>
        public static readonly ConcurrentQueue<string> Recorded = new ConcurrentQueue<string>();

        private bool _pushEnabled;

        public bool RequiresPrivacyConsent { get; set; }

        public bool PrivacyConsent { get; set; }

        public bool PushEnabled
        {
            get => _pushEnabled;
            set { _pushEnabled = value; Recorded.Enqueue($"push-enabled {value}"); }
        }

        public void Initialize(string appId) => Recorded.Enqueue($"initialize {appId}");

        public Task<bool> PromptForPushNotificationsWithUserResponse(bool fallbackToSettings) => Record($"prompt-push {fallbackToSettings}");

        public void SetLaunchURLsInApp(bool launchInApp) => Recorded.Enqueue($"launch-urls-in-app {launchInApp}");

        public Task<bool> SetExternalUserId(string externalId) => Record($"external-user-id {externalId}");

        public Task<bool> SetEmail(string email) => Record($"email {email}");

        public Task<bool> SetLanguage(string language) => Record($"language {language}");

        public Task<bool> SendTags(Dictionary<string, object> tags) =>
            Record("tags {" + string.Join(", ", tags.Select(t => $"{t.Key}={t.Value}")) + "}");

        private static Task<bool> Record(string call)
        {
            Recorded.Enqueue(call);
            return Task.FromResult(true);
        }
    }
}
