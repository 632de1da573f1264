/*
 * Collects end-of-level statistics: a control percentage for the local player, sampled at
 * intervals, and a count of lost units per player. It is driven by EventDispatcher. LevelLoaded
 * resets the collections and sets the static instance, LevelStarted records the start time, and
 * LevelWon takes a last sample and writes everything into the scene's GameOverData. Each handler
 * unsubscribes itself after running. unitLost uses the static instance, so it depends on
 * LevelLoaded having arrived first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game {
public class GameStatistics : MonoBehaviour, EventObserver {

    /// <summary>
    /// The interval is counted in GameTime seconds, so it follows game speed and stops while
    /// paused.
    /// </summary>
    private const int SAMPLE_TIME = 10;
    private const Events triggerStart = Events.LevelStarted;
    private const Events triggerLoaded = Events.LevelLoaded;
    private const Events triggerWon = Events.LevelWon;
    private static GameStatistics instance;

    private Player localPlayer;

    private Dictionary<Player, int> unitsLost;
    private List<int> controlPercent;
    private double timeToNextSample;

    private double startTime = -1;
    private bool hasTriggered = false;

    public static void unitLost(Player player) {
        if (!instance.unitsLost.ContainsKey(player)) {
            instance.unitsLost.Add(player, 0);
        }
        instance.unitsLost[player]++;
    }

    void Awake() {
        EventDispatcher.listenForEvent(triggerStart, this);
        EventDispatcher.listenForEvent(triggerLoaded, this);
        EventDispatcher.listenForEvent(triggerWon, this);
    }

    public void onEvent(Events eventType) {
        if (eventType == triggerLoaded) {
            init();
            hasTriggered = true;
            EventDispatcher.remove(Events.LevelLoaded, this);
        }
        if (eventType == triggerStart) {
            startTime = GameTime.timeElapsed;
            EventDispatcher.remove(Events.LevelStarted, this);
        }
        if (eventType == triggerWon) {
            sampleGameState();
            saveData();
            EventDispatcher.remove(Events.LevelWon, this);
        }
    }

    internal void init() {
        instance = this;
        unitsLost = new Dictionary<Player, int>();
        controlPercent = new List<int>();
        localPlayer = Player.findLocalPlayer();
    }

    void Update () {
        if (startTime < 0 || !hasTriggered) {
            return;
        }
        // timeToNextSample starts at 0, so the first sample comes on the first running frame.
        // Adding the interval instead of resetting keeps the spacing exact: an overshoot to -0.2
        // becomes 9.8.
        timeToNextSample -= GameTime.deltaTime;
        if (timeToNextSample <= 0) {
            timeToNextSample += SAMPLE_TIME;
            sampleGameState();
        }
    }

    internal void sampleGameState() {
        int control = PolygonProductionBoost.getControlPercent(localPlayer);
        controlPercent.Add(control);
    }

    private void saveData() {
        GameOverData gameOver = FindObjectOfType(typeof(GameOverData)) as GameOverData;
        gameOver.timePlayed = GameTime.timeElapsed - startTime;
        gameOver.controlPercent = controlPercent.ToArray();
        foreach (Player player in unitsLost.Keys) {
            if (player == localPlayer) {
                gameOver.unitsLost = unitsLost[player];
            } else {
                // Every key other than the local player is written here, so with several such keys
                // the last one enumerated wins.
                gameOver.unitsDestroyed = unitsLost[player];
            }
        }
        gameOver.localPlayerColor = localPlayer.color;
        gameOver.opponentColor = Player.findOtherPlayer().color;
    }

}
}
