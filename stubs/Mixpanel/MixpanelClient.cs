// Stand-in for the mixpanel-csharp client (namespace Mixpanel), which NuGet does not serve here.
// Analytics is not rebuilt: each call is only recorded, with its distinct id and the public
// properties of its payload, so a run (the console host) or a test can see what would be sent.
using System.Collections;
using System.Collections.Concurrent;

namespace Mixpanel
{
    public interface IMixpanelClient
    {
        Task<bool> TrackAsync(string @event, object distinctId, object properties);
        Task<bool> PeopleSetAsync(object distinctId, object properties);
    }

    public class MixpanelClient : IMixpanelClient
    {
        /// <summary>Every call made by any client, in order: "track event id {props}" or "people-set id {props}".</summary>
        public static readonly ConcurrentQueue<string> Recorded = new ConcurrentQueue<string>();

        private readonly string _token;

        public MixpanelClient(string token)
        {
            _token = token;
        }

        public Task<bool> TrackAsync(string @event, object distinctId, object properties)
        {
            Recorded.Enqueue($"track {@event} {distinctId} {Describe(properties)}");
            return Task.FromResult(true);
        }

        public Task<bool> PeopleSetAsync(object distinctId, object properties)
        {
            Recorded.Enqueue($"people-set {distinctId} {Describe(properties)}");
            return Task.FromResult(true);
        }

        private static string Describe(object properties)
        {
            if (properties is IDictionary dictionary)
                return "{" + string.Join(", ", dictionary.Keys.Cast<object>().Select(k => $"{k}={dictionary[k]}")) + "}";
            return "{" + string.Join(", ", properties.GetType().GetProperties().Select(p => $"{p.Name}={p.GetValue(properties)}")) + "}";
        }
    }
}
