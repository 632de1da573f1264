using UnityEngine;

namespace Game {
/// <summary>
/// The level flow. It starts the level, and ends it once a player controls the region of the
/// other player's base: the game-over level then shows how it went.
/// </summary>
public class Level : MonoBehaviour {

    public int gameOverLevel = 1;

    void Start() {
        EventDispatcher.dispatch(Events.LevelLoaded);
        EventDispatcher.dispatch(Events.LevelStarted);
    }

    void Update() {
        foreach (Player player in FindObjectsOfType<Player>()) {
            Player winner = baseRegion(player).getControllingPlayer();
            if (winner != null && winner != player) {
                GameOverData gameOverData = FindObjectOfType<GameOverData>();
                gameOverData.localPlayerWon = winner == Player.findLocalPlayer();
                EventDispatcher.dispatch(Events.LevelWon);
                Application.LoadLevel(gameOverLevel);
                return;
            }
        }
    }

    /// <summary>
    /// The region nearest the player's base node.
    /// </summary>
    private Map.Polygon baseRegion(Player player) {
        Vector3 basePosition = player.getBaseNode().transform.position;
        Map.Polygon nearest = null;
        foreach (Map.Polygon polygon in FindObjectsOfType<Map.Polygon>()) {
            if (nearest == null || Vector3.Distance(polygon.transform.position, basePosition) < Vector3.Distance(nearest.transform.position, basePosition)) {
                nearest = polygon;
            }
        }
        return nearest;
    }
}
}
