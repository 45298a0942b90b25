using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Named game events: listeners are added and removed by the same delegate, and a listener may
/// stop listening from inside its own callback.
/// </summary>
public class EventManager
{
    private readonly Dictionary<string, UnityEvent> events = new Dictionary<string, UnityEvent>();
    private static EventManager instance;

    public static EventManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EventManager();
            }
            return instance;
        }
    }

    public void StartListening(string eventName, UnityAction listener)
    {
        UnityEvent e;
        if (!events.TryGetValue(eventName, out e))
        {
            e = new UnityEvent();
            events.Add(eventName, e);
        }
        e.AddListener(listener);
    }

    public void StopListening(string eventName, UnityAction listener)
    {
        UnityEvent e;
        if (events.TryGetValue(eventName, out e))
        {
            e.RemoveListener(listener);
        }
    }

    public void TriggerEvent(string eventName)
    {
        UnityEvent e;
        if (events.TryGetValue(eventName, out e))
        {
            e.Invoke();
        }
    }
}
