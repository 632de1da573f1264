using System;
using UnityEngine;
using Map;

/// <summary>
/// Unity's part: the scenes that Unity would load, built from the game's own classes with the
/// values a scene would hold. Each object is filled while inactive, so its Awake sees its values.
/// </summary>
public static class Scenes {

    public const int BATTLE = 0;
    public const int GAME_OVER = 1;

    /// <summary>
    /// Six regions of 10 by 10, three wide and two high, with a wall between the two lower left
    /// ones that paths must go around.
    /// </summary>
    public static readonly float[] magnitudes = { 0.2f, 0.4f, 0.8f, 0.8f, 0.4f, 0.2f };

    public static void battle() {
        manager();
        map();
        player("Red", Color.red, true, new Vector3(5, 5, 0), 2);
        player("Blue", Color.blue, false, new Vector3(25, 15, 0), 6);
    }

    /// <summary>
    /// Everything in the battle but the map and the players.
    /// </summary>
    public static void manager() {
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(15, 10, -10);
        camera.AddComponent<Camera>().orthographicSize = 10;
        GameTime.sliderPosition = new Rect(10, 10, 200, 20);
        GameObject game = new GameObject("Game");
        game.SetActive(false);
        game.AddComponent<GameTime>();
        game.AddComponent<CheatMode>().debugging = true;
        game.AddComponent<Game.GameStatistics>();
        game.AddComponent<HealthBarGUI>().healthBarGraphics = new Texture();
        Tutorial hint = game.AddComponent<Tutorial>();
        hint.text = "Capture the region of the enemy base";
        hint.delaySeconds = 1;
        hint.durationSeconds = 4;
        hint.y = 500;
        hint.forceCentre = true;
        game.AddComponent<Game.Level>().gameOverLevel = GAME_OVER;
        game.SetActive(true);
        // These three outlive the level, each on an object of its own.
        new GameObject("AI and unit manager").AddComponent<AIandUnitManager>();
        new GameObject("Game over data").AddComponent<GameOverData>();
        new GameObject("Campaign").AddComponent<Campaign>();
    }

    public static void map() {
        for (int id = 0; id < 6; id++) {
            GameObject region = inactive("Polygon " + id, new Vector3(5 + 10 * (id % 3), 5 + 10 * (id / 3), 0));
            region.AddComponent<MeshFilter>();
            region.AddComponent<MeshRenderer>();
            Polygon polygon = region.AddComponent<Polygon>();
            polygon.id = id;
            polygon.magnitude = magnitudes[id];
            GameObject outline = new GameObject("Outline");
            outline.AddComponent<MeshRenderer>();
            outline.transform.parent = region.transform;
            region.SetActive(true);
        }
        for (int x = 0; x <= 3; x++) {
            for (int y = 0; y <= 2; y++) {
                GameObject corner = new GameObject("Corner");
                corner.transform.position = new Vector3(10 * x, 10 * y, 0);
                // The regions beside the corner; an id off the map matches no region.
                corner.AddComponent<PolygonCorner>().polygonIds = new[] {
                    x > 0 ? x - 1 + 3 * (y - 1) : -1, x < 3 ? x + 3 * (y - 1) : -1,
                    x > 0 ? x - 1 + 3 * y : -1, x < 3 ? x + 3 * y : -1
                };
            }
        }
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(10, 6, 0);
        wall.AddComponent<BoxCollider>().size = new Vector3(1, 12, 1);
        new GameObject("Map").AddComponent<PolygonBuilder>();
    }

    public static Player player(string name, Color color, bool isLocal, Vector3 basePosition, float productionTime) {
        GameObject baseObject = new GameObject(name + " base");
        baseObject.transform.position = basePosition;
        GameObject playerObject = inactive(name, basePosition);
        Player player = playerObject.AddComponent<Player>();
        player.color = color;
        player.isLocal = isLocal;
        player.baseNode = baseObject.AddComponent<Node>();
        Production production = playerObject.AddComponent<Production>();
        production.startingUnits = new[] {
            UnitType.AttackerFast, UnitType.AttackerFast, UnitType.AttackerFast, UnitType.AttackerStrong,
            UnitType.AttackerStrong, UnitType.AttackerRanged, UnitType.AttackerRanged, UnitType.Defender,
            UnitType.Defender, UnitType.Detector
        };
        production.availableUnits = (UnitType[]) Enum.GetValues(typeof(UnitType));
        production.productionTime = productionTime;
        playerObject.AddComponent<AIPlayer>().plan = AI.Plan.Deception;
        playerObject.SetActive(true);
        return player;
    }

    public static void gameOver() {
        GameObject screen = new GameObject("Game over");
        GameOverScreen gameOverScreen = screen.AddComponent<GameOverScreen>();
        gameOverScreen.barGraphics = new Texture();
        gameOverScreen.enabled = false;
    }

    private static GameObject inactive(string name, Vector3 position) {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        gameObject.transform.position = position;
        return gameObject;
    }
}
