// Stand-in for the Messenger event bus (CSharpMessenger Extended): named events, listeners called in the order added.
using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);

public static class Messenger
{
    static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

    public static void AddListener(string eventType, Callback handler)
    {
        Add(eventType, handler);
    }

    internal static void Add(string eventType, Delegate handler)
    {
        List<Delegate> list;
        if (!listeners.TryGetValue(eventType, out list))
        {
            listeners[eventType] = list = new List<Delegate>();
        }
        // Handlers of different delegate types can share one event name here, unlike the library,
        // which rejects a handler whose signature differs from the event's existing ones; Invoke
        // would then fail casting it.
        list.Add(handler);
    }

    internal static void Remove(string eventType, Delegate handler)
    {
        List<Delegate> list;
        if (listeners.TryGetValue(eventType, out list))
        {
            list.Remove(handler);
        }
    }

    // Listeners on destroyed objects are dropped (scenes are rebuilt in one process by the tests).
    internal static Delegate[] Listeners(string eventType)
    {
        List<Delegate> list;
        if (!listeners.TryGetValue(eventType, out list))
        {
            return new Delegate[0];
        }
        list.RemoveAll(d => d.Target is UnityEngine.Object o && o == null);
        return list.ToArray();
    }
}

public static class Messenger<T>
{
    public static void AddListener(string eventType, Callback<T> handler)
    {
        Messenger.Add(eventType, handler);
    }

    public static void RemoveListener(string eventType, Callback<T> handler)
    {
        Messenger.Remove(eventType, handler);
    }

    public static void Invoke(string eventType, T arg1)
    {
        foreach (Callback<T> c in Messenger.Listeners(eventType))
        {
            c(arg1);
        }
    }
}
