/*
 * Routes named events to callbacks that take one object argument, with listeners kept per name in
 * registration order. Awake stores the first instance in both static fields and destroys the
 * GameObject of any later copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventManager : MonoBehaviour
{
    public static EventManager instance;
    

    private Dictionary<string, List<Action<object>>> listeners = new Dictionary<string, List<Action<object>>>();

    private EventManager() { }

    /// <summary>
    /// The same manager as the lowercase field; Awake assigns both.
    /// </summary>
    public static EventManager Instance { get; private set; }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }

        instance = this;
        Instance = this;

    }

    

    /// <summary>
    /// Duplicates aren't checked, so a callback added twice runs twice per dispatch and needs two
    /// removals.
    /// </summary>
    public void AddEventListener(string eventName, Action<object> callback)
    {
        if (!listeners.ContainsKey(eventName))
        {
            listeners.Add(eventName, new List<Action<object>>());
        }

        listeners[eventName].Add(callback);
    }

    public void RemoveEventListener(string eventName, Action<object> callback)
    {
        if (listeners.ContainsKey(eventName))
        {
            listeners[eventName].Remove(callback);
        }
    }

    public void DispatchEvent(string eventName, object data = null)
    {
        if (data == null)
        {
            // Listeners never receive null; a missing payload becomes a fresh empty object.
            data = new object();
        }
       
        // A name that no listener ever registered for reaches no one.
        if (!listeners.ContainsKey(eventName))
        {
            return;
        }

        // Count is read on each pass, so a listener added during a dispatch runs within that same
        // dispatch.
        for (int i = 0; i < listeners[eventName].Count; i++)
        {
            listeners[eventName][i]?.Invoke(data);
        }
    }
}
