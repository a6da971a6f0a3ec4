/*
 * Acts as a global event bus keyed by strings: listeners register under a name, TriggerEvent
 * invokes every listener for that name, and unknown names are ignored. The dictionary is static,
 * so registrations last across scene loads until StopListening or RemoveAllListeners removes them.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public static class EventManager
{
	private static readonly Dictionary<string, UnityEvent> eventDictionary = new Dictionary<string, UnityEvent>();

	public static void StartListening(string eventName, UnityAction listener)
	{
		if (eventDictionary.TryGetValue(eventName, out var unityEvent))
		{
			unityEvent.AddListener(listener);
			return;
		}
		unityEvent = new UnityEvent();
		unityEvent.AddListener(listener);
		eventDictionary.Add(eventName, unityEvent);
	}

	public static void StopListening(string eventName, UnityAction listener)
	{
		if (eventDictionary.TryGetValue(eventName, out var unityEvent))
		{
			// Removing a listener under a name that was never registered does nothing.
			unityEvent.RemoveListener(listener);
		}
	}

	public static void TriggerEvent(string eventName)
	{
		if (eventDictionary.TryGetValue(eventName, out var unityEvent))
		{
			unityEvent.Invoke();
		}
	}

	public static void RemoveAllListeners()
	{
		// Discards every event along with all of its listeners at once.
		eventDictionary.Clear();
	}
}
