/*
 * A static registry maps each event type to a list of observers and calls onEvent on each of them
 * when that type is dispatched. The dictionary is created by the first listenForEvent call, and
 * remove reads it without that check.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game {
public class EventDispatcher {

    private static Dictionary<Events, List<EventObserver>> observers;

    public static void listenForEvent(Events eventType, EventObserver observer) {
        if (observers == null) {
            observers = new Dictionary<Events, List<EventObserver>>();
        }
        if (!observers.ContainsKey(eventType)) {
            observers.Add(eventType, new List<EventObserver>());
        }
        // A repeated registration is stored again and then notified twice, while remove drops one
        // entry per call.
        observers[eventType].Add(observer);
    }

    public static void remove(Events eventType, EventObserver observer) {
        if (observers.ContainsKey(eventType)) {
            List<EventObserver> observersPerEvent = observers[eventType];
            observersPerEvent.Remove(observer);
        }
    }

    public static void dispatch(Events eventType) {
        if (observers != null && observers.ContainsKey(eventType)) {
            // Looping over a copy lets an observer remove itself inside onEvent without disturbing
            // the loop, as GameStatistics and Tutorial do.
            foreach (EventObserver observer in observers[eventType].ToArray()) {
                if (observer != null) {
                    observer.onEvent(eventType);
                }
            }
        }
    }
}
}
