using UnityEngine;

/// <summary>
/// A spot on the map. The AI's unexplored areas are made of these.
/// </summary>
public class Area {

    public Vector3 Position { get; private set; }

    public Area(Vector3 position) {
        Position = position;
    }
}
