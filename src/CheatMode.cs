using UnityEngine;

/// <summary>
/// The debugging switch, set in the scene.
/// </summary>
public class CheatMode : MonoBehaviour {

    public bool debugging;

    /// <summary>
    /// False when the scene has no CheatMode.
    /// </summary>
    public static bool isDebugging() {
        CheatMode cheatMode = FindObjectOfType<CheatMode>();
        return cheatMode != null && cheatMode.debugging;
    }
}
