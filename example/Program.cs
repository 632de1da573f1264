/*
 * Registers the battle and game-over levels with Host, builds the battle, then steps the game in
 * frames of 0.1 s until a GameOverScreen exists or 40000 frames have run. The Program instance
 * counts unit productions and slot switches through EventDispatcher. Every 100th frame it prints
 * regions per controller and live units per player beside those counts. GUI passes run at frames
 * 30 and 600 and once after the loop.
 */
using System;
using System.Linq;
using UnityEngine;
using Game;
using Object = UnityEngine.Object;

/// <summary>
/// Starts the battle, runs its frames until the game-over level is loaded, and prints an account.
/// </summary>
public class Program : EventObserver {

    private const float FRAME = 0.1f;
    private const int MAX_FRAMES = 40000;

    private int unitsProduced;
    private int slotsSwitched;

    /// <summary>
    /// Main subscribes only to UnitProduced and UnitSwitched, so every event other than
    /// UnitProduced counts as a switch.
    /// </summary>
    public void onEvent(Events eventType) {
        if (eventType == Events.UnitProduced) {
            unitsProduced++;
        } else {
            slotsSwitched++;
        }
    }

    public static void Main() {
        Program account = new Program();
        // Subscribed before any frame runs, so productions in the first frames are counted.
        EventDispatcher.listenForEvent(Events.UnitProduced, account);
        EventDispatcher.listenForEvent(Events.UnitSwitched, account);
        Host.registerLevel(Scenes.BATTLE, Scenes.battle);
        Host.registerLevel(Scenes.GAME_OVER, Scenes.gameOver);
        Scenes.battle();
        // The game-over level's GameOverScreen appearing ends the run; otherwise the run stops
        // after 40000 frames of 0.1 s each.
        for (int frame = 1; frame <= MAX_FRAMES && Object.FindObjectOfType<GameOverScreen>() == null; frame++) {
            Host.runFrame(FRAME);
            if (frame == 30 || frame == 600) {
                Console.WriteLine("== GUI pass at game time " + GameTime.timeElapsed.ToString("0.0") + " s");
                Host.runGUI();
            }
            if (frame % 100 == 0) {
                account.report();
            }
        }
        Console.WriteLine("== Game over after " + GameTime.timeElapsed.ToString("0.0") + " s of game time");
        Host.runGUI();
        Console.WriteLine("== Campaign levels completed: " + Campaign.getCurrent().levelsCompleted);
    }

    private void report() {
        // Regions nobody controls group under a null key, printed as nobody.
        string regions = string.Join(", ", Object.FindObjectsOfType<Map.Polygon>().GroupBy(polygon => polygon.getControllingPlayer())
            .Select(group => (group.Key == null ? "nobody" : group.Key.gameObject.name) + " " + group.Count()));
        string units = string.Join(", ", Object.FindObjectsOfType<MobileUnit>().GroupBy(unit => unit.getPlayer())
            .Select(group => group.Key.gameObject.name + " " + group.Count()));
        Console.WriteLine("== " + GameTime.timeElapsed.ToString("0") + " s: regions " + regions + "; units alive " + units
            + "; produced " + unitsProduced + ", switched " + slotsSwitched);
    }
}
