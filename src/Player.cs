using UnityEngine;

public class Player : MonoBehaviour {

    public Color color;
    public bool isLocal;
    public Node baseNode;

    /// <summary>
    /// Null until its Production has filled its queue.
    /// </summary>
    public Production production;

    public Node getBaseNode() {
        return baseNode;
    }

    /// <summary>
    /// The player marked local in the scene.
    /// </summary>
    public static Player findLocalPlayer() {
        foreach (Player player in FindObjectsOfType<Player>()) {
            if (player.isLocal) {
                return player;
            }
        }
        return null;
    }

    /// <summary>
    /// The first player that is not the local one.
    /// </summary>
    public static Player findOtherPlayer() {
        foreach (Player player in FindObjectsOfType<Player>()) {
            if (!player.isLocal) {
                return player;
            }
        }
        return null;
    }
}
