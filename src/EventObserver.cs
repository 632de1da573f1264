/// <summary>
/// Told of the events it listens for through Game.EventDispatcher.
/// </summary>
public interface EventObserver {
    void onEvent(Game.Events eventType);
}

/// <summary>
/// The devices a hint shows on. Both comes first, so a hint left at its default shows everywhere.
/// </summary>
public enum Platform { Both, Handheld, Desktop };
