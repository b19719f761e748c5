/*
 * Stand-in for Prism's event aggregator (Prism.Events), written from its callers in this repo.
 * Real work: events are created once per type, subscribers are called on the thread the
 * subscription asks for, weak subscriptions hold the delegate's target weakly and drop out when it
 * is collected, tokens and delegates unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events {
  public enum ThreadOption {
    /// <summary>Called at once on the publishing thread.</summary>
    PublisherThread,
    /// <summary>Posted to the context captured when the aggregator was made; direct without one.</summary>
    UIThread,
    /// <summary>Called on a thread-pool thread.</summary>
    BackgroundThread
  }

  public interface IEventAggregator {
    TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
  }

  public class EventAggregator : IEventAggregator {
    private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
    private readonly SynchronizationContext _context = SynchronizationContext.Current;

    public TEventType GetEvent<TEventType>() where TEventType : EventBase, new() {
      lock (_events) {
        if (!_events.TryGetValue(typeof(TEventType), out var ev)) {
          ev = new TEventType { SynchronizationContext = _context };
          _events[typeof(TEventType)] = ev;
        }
        return (TEventType)ev;
      }
    }
  }

  /// <summary>Handed out by Subscribe; Dispose or Unsubscribe(token) ends the subscription.</summary>
  public sealed class SubscriptionToken : IDisposable {
    private Action<SubscriptionToken> _unsubscribe;

    public SubscriptionToken(Action<SubscriptionToken> unsubscribe) { _unsubscribe = unsubscribe; }

    public void Dispose() {
      _unsubscribe?.Invoke(this);
      _unsubscribe = null;
    }
  }

  public abstract class EventBase {
    private sealed class Subscription {
      public SubscriptionToken Token;
      public ThreadOption Option;
      public Delegate Strong;
      public WeakReference Target;
      public MethodInfo Method;
      public Type DelegateType;

      /// <summary>The delegate to call, or null once a weakly held target is gone.</summary>
      public Delegate Get() {
        if (Strong != null)
          return Strong;
        var target = Target.Target;
        return target == null ? null : Delegate.CreateDelegate(DelegateType, target, Method);
      }

      public bool Matches(Delegate d) =>
        Method == d.Method && ReferenceEquals(Strong != null ? Strong.Target : Target.Target, d.Target);
    }

    private readonly List<Subscription> _subscriptions = new List<Subscription>();

    public SynchronizationContext SynchronizationContext { get; set; }

    protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) {
      if (action == null)
        throw new ArgumentNullException(nameof(action));
      var s = new Subscription { Token = new SubscriptionToken(Unsubscribe), Option = threadOption, Method = action.Method, DelegateType = action.GetType() };
      // A static method or a strong subscription keeps the delegate itself.
      if (keepSubscriberReferenceAlive || action.Target == null)
        s.Strong = action;
      else
        s.Target = new WeakReference(action.Target);
      lock (_subscriptions)
        _subscriptions.Add(s);
      return s.Token;
    }

    public virtual void Unsubscribe(SubscriptionToken token) {
      lock (_subscriptions)
        _subscriptions.RemoveAll(s => s.Token == token);
    }

    protected void InternalUnsubscribe(Delegate action) {
      lock (_subscriptions) {
        var i = _subscriptions.FindIndex(s => s.Matches(action));
        if (i >= 0)
          _subscriptions.RemoveAt(i);
      }
    }

    /// <summary>Calls every live subscriber on its thread; subscriptions whose target is gone are dropped.</summary>
    protected void InternalPublish(Action<Delegate> invoke) {
      var calls = new List<(Delegate, ThreadOption)>();
      lock (_subscriptions) {
        for (int i = _subscriptions.Count - 1; i >= 0; i--) {
          var d = _subscriptions[i].Get();
          if (d == null)
            _subscriptions.RemoveAt(i);
          else
            calls.Insert(0, (d, _subscriptions[i].Option));
        }
      }
      foreach (var (d, option) in calls) {
        if (option == ThreadOption.BackgroundThread)
          Task.Run(() => invoke(d));
        else if (option == ThreadOption.UIThread && SynchronizationContext != null)
          SynchronizationContext.Post(_ => invoke(d), null);
        else
          invoke(d);
      }
    }
  }

  public class PubSubEvent : EventBase {
    public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) =>
      InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);

    public void Unsubscribe(Action action) => InternalUnsubscribe(action);

    public void Publish() => InternalPublish(d => ((Action)d)());
  }

  public class PubSubEvent<TPayload> : EventBase {
    public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) =>
      InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive);

    public void Unsubscribe(Action<TPayload> action) => InternalUnsubscribe(action);

    public void Publish(TPayload payload) => InternalPublish(d => ((Action<TPayload>)d)(payload));
  }
}
