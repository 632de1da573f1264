using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Game;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Sets the engine and the game's static state back, builds the example's scenes and runs frames.
/// </summary>
static class Scene {

    public const float FRAME = 0.05f;

    public static void clear() {
        Host.clear();
        typeof(EventDispatcher).GetField("observers", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(GameTime).GetField("_timeElapsed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        GameTime.pause(false);
        GameTime.setSpeed(1);
    }

    /// <summary>
    /// The example's battle with both AIs off, so that the test plays: the local player first.
    /// </summary>
    public static Player[] battle() {
        clear();
        Host.registerLevel(Scenes.BATTLE, Scenes.battle);
        Host.registerLevel(Scenes.GAME_OVER, Scenes.gameOver);
        Scenes.battle();
        foreach (AIPlayer ai in Object.FindObjectsOfType<AIPlayer>()) {
            ai.enabled = false;
        }
        return new[] { Player.findLocalPlayer(), Player.findOtherPlayer() };
    }

    /// <summary>
    /// The map with two players whose production and AI are off.
    /// </summary>
    public static Player[] map() {
        clear();
        Scenes.map();
        Player[] players = { Scenes.player("Red", Color.red, true, v(5, 5), 2), Scenes.player("Blue", Color.blue, false, v(25, 15), 2) };
        foreach (Player player in players) {
            army(player);
        }
        return players;
    }

    /// <summary>
    /// The player's production holds these units, with its own Start and Update and the AI off.
    /// </summary>
    public static void army(Player player, params MobileUnit[] units) {
        player.GetComponent<AIPlayer>().enabled = false;
        player.production = player.GetComponent<Production>();
        player.production.enabled = false;
        player.production.units = units;
    }

    /// <summary>
    /// A unit of that type for the player, made as Production makes one.
    /// </summary>
    public static MobileUnit unit(Player player, UnitType type, float x, float y) {
        GameObject gameObject = new GameObject(type.ToString());
        gameObject.transform.position = v(x, y);
        MobileUnit unit = (MobileUnit) gameObject.AddComponent(typeof(Player).Assembly.GetType(type.ToString()));
        unit.player = player;
        return unit;
    }

    public static void run(float seconds) {
        for (float time = 0; time < seconds - FRAME / 2; time += FRAME) {
            Host.runFrame(FRAME);
        }
    }

    /// <summary>
    /// Runs frames until the unit stands.
    /// </summary>
    public static void walk(MobileUnit unit) {
        for (int frame = 0; frame < 1000 && unit.isMoving(); frame++) {
            Host.runFrame(FRAME);
        }
    }

    /// <summary>
    /// What one GUI pass draws: the stand-in prints a line a draw.
    /// </summary>
    public static string gui() {
        TextWriter console = Console.Out;
        StringWriter screen = new StringWriter();
        Console.SetOut(screen);
        Host.runGUI();
        Console.SetOut(console);
        return screen.ToString();
    }

    public static Vector3 v(float x, float y) {
        return new Vector3(x, y, 0);
    }
}
