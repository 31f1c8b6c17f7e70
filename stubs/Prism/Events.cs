// Stand-in for Prism 4's event aggregator (Microsoft.Practices.Prism.Events); own code, only the members the client calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.Prism.Events
{
    /// <summary>
    /// Keeps one event object per event type, and each holds subscriptions that reference the
    /// subscriber weakly unless told to keep it alive. Publish drops subscriptions whose target has
    /// been collected and runs the remaining matching ones in subscription order. UIThread
    /// subscribers are posted to a captured SynchronizationContext, or run inline when there is
    /// none. Unlike Prism, ThreadOption has no BackgroundThread value.
    /// </summary>
    public enum ThreadOption { PublisherThread, UIThread }

    public class SubscriptionToken { }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                EventBase e;
                if (!_events.TryGetValue(typeof(TEventType), out e))
                {
                    e = new TEventType { UIContext = _uiContext };
                    _events.Add(typeof(TEventType), e);
                }
                return (TEventType)e;
            }
        }
    }

    public abstract class EventBase
    {
        /// <summary>Context UIThread subscribers are posted to; null runs them inline.</summary>
        public SynchronizationContext UIContext { get; set; }
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private sealed class Subscription
        {
            public SubscriptionToken Token;
            public WeakOrStrong Action, Filter;
            public ThreadOption Option;
        }

        /// <summary>Holds a delegate strongly, or only weakly through its target when the subscriber is not kept alive.</summary>
        private sealed class WeakOrStrong
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _type;

            public WeakOrStrong(Delegate d, bool keepAlive)
            {
                if (keepAlive || d.Target == null) _strong = d;
                else { _target = new WeakReference(d.Target); _method = d.Method; _type = d.GetType(); }
            }

            public Delegate Get()
            {
                if (_strong != null) return _strong;
                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_type, target, _method);
            }

            public bool Is(Delegate d)
            {
                return _strong != null ? _strong.Equals(d) : _target.Target == d.Target && _method == d.Method;
            }
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null) throw new ArgumentNullException("action");
            if (threadOption == ThreadOption.UIThread && UIContext == null) UIContext = SynchronizationContext.Current;
            var s = new Subscription
            {
                Token = new SubscriptionToken(),
                Action = new WeakOrStrong(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new WeakOrStrong(filter, keepSubscriberReferenceAlive),
                Option = threadOption
            };
            lock (_subscriptions) _subscriptions.Add(s);
            return s.Token;
        }

        public virtual void Publish(TPayload payload)
        {
            var calls = new List<KeyValuePair<Action<TPayload>, ThreadOption>>();
            lock (_subscriptions)
            {
                for (int i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    var s = _subscriptions[i];
                    var action = (Action<TPayload>)s.Action.Get();
                    var filter = s.Filter == null ? null : (Predicate<TPayload>)s.Filter.Get();
                    if (action == null || (s.Filter != null && filter == null))
                        _subscriptions.RemoveAt(i);
                    else if (filter == null || filter(payload))
                        calls.Insert(0, new KeyValuePair<Action<TPayload>, ThreadOption>(action, s.Option));
                }
            }
            foreach (var call in calls)
            {
                var action = call.Key;
                switch (call.Value)
                {
                    case ThreadOption.UIThread:
                        if (UIContext != null) UIContext.Post(_ => action(payload), null);
                        else action(payload);
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Token == token);
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                var s = _subscriptions.Find(x => x.Action.Is(subscriber));
                if (s != null) _subscriptions.Remove(s);
            }
        }
    }
}
