using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An event channel asset. Listeners register while enabled; Raise hands the value to each of
/// them, the latest registered first.
/// </summary>
public abstract class BaseGameEvent<T> : ScriptableObject
{
    private readonly List<Action<T>> listeners = new List<Action<T>>();

    public void Raise(T item)
    {
        // Backwards, so a listener that unregisters (or disables itself) while handling the event
        // does not make the loop skip another listener.
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            if (i < listeners.Count)
                listeners[i].Invoke(item);
        }
    }

    public void RegisterListener(Action<T> listener)
    {
        if (!listeners.Contains(listener))
            listeners.Add(listener);
    }

    public void UnregisterListener(Action<T> listener)
    {
        listeners.Remove(listener);
    }
}
