// Stand-in for Prism.Events: an event aggregator holding one event object per event type, and
// PubSubEvent<T> delivering each published payload synchronously, on the publisher's thread, to
// every subscriber (held strongly) until it unsubscribes.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                    _events[typeof(TEventType)] = existing = new TEventType();
                return (TEventType)existing;
            }
        }
    }

    public sealed class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        private readonly List<(SubscriptionToken Token, Delegate Action)> _subscriptions = new List<(SubscriptionToken, Delegate)>();

        protected SubscriptionToken InternalSubscribe(Delegate action)
        {
            var token = new SubscriptionToken();
            lock (_subscriptions)
                _subscriptions.Add((token, action));
            return token;
        }

        /// <summary>Every subscribed delegate, as they stand when publishing starts.</summary>
        protected Delegate[] GetSubscribers()
        {
            lock (_subscriptions)
                return _subscriptions.Select(s => s.Action).ToArray();
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => Equals(s.Action, action));
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Token == token);
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => InternalSubscribe(action);

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> action in GetSubscribers())
                action(payload);
        }

        /// <summary>Removes the subscriptions of an equal delegate (same target and method).</summary>
        public virtual void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);
    }
}
