using System;
using System.Collections.Generic;

/// <summary>
/// The sled racer's event hub: components listen for one event type and are called at once, in
/// the order they were added, when an event of exactly that type is raised.
/// </summary>
public class SledEvents
{
    private static SledEvents _instance;

    // Made on first use, so a listener can register from any Awake or OnEnable, whichever object
    // wakes first.
    public static SledEvents Instance
    {
        get
        {
            if (_instance == null)
                _instance = new SledEvents();
            return _instance;
        }
    }

    private class Listener
    {
        public Delegate Handler;
        public Action<SledEvent> Call;
    }

    private readonly Dictionary<Type, List<Listener>> _listeners = new Dictionary<Type, List<Listener>>();

    public void AddListener<T>(Action<T> listener) where T : SledEvent
    {
        List<Listener> list;
        if (!_listeners.TryGetValue(typeof(T), out list))
        {
            list = new List<Listener>();
            _listeners[typeof(T)] = list;
        }

        list.Add(new Listener { Handler = listener, Call = e => listener((T)e) });
    }

    public void RemoveListener<T>(Action<T> listener) where T : SledEvent
    {
        List<Listener> list;
        if (_listeners.TryGetValue(typeof(T), out list))
            list.RemoveAll(l => l.Handler.Equals(listener));
    }

    /// <summary>
    /// Calls the listeners of the event's own type before returning. The list is copied first, so
    /// a handler may add or remove listeners while the event runs.
    /// </summary>
    public void Raise(SledEvent e)
    {
        List<Listener> list;
        if (!_listeners.TryGetValue(e.GetType(), out list))
            return;

        foreach (var listener in list.ToArray())
        {
            // A handler whose component was destroyed without being disabled first is dropped
            // rather than called on a dead object.
            var owner = listener.Handler.Target as UnityEngine.Object;
            if (!ReferenceEquals(owner, null) && owner == null)
            {
                list.Remove(listener);
                continue;
            }

            listener.Call(e);
        }
    }
}
