/*
 * Tests for the game clock's speed steps, pause and slider range, for event dispatch, for the
 * game-over screen's figures, for the AI manager surviving a level load, for tutorial hints and
 * for health bars. Every test drives the game through the Scene helpers, which reset shared static
 * state, build a scene and run fixed frames. Each test starts from Scene.clear, directly or
 * through Scene.battle, because the clock, the dispatcher and the scene carry over between tests.
 */
using System.Linq;
using UnityEngine;
using Game;
using Xunit;
using Object = UnityEngine.Object;

public class LevelTests {

    [Fact]
    public void theClockStepsPausesRunsAndKeepsTheSliderInItsRange() {
        Scene.clear();
        // Two slower steps from the reset speed of 1 reach 0.5. Three faster steps from there stop
        // at 2, the same value a GUI pass later clamps 8 to without cheat mode.
        GameTime.slower();
        GameTime.slower();
        Assert.Equal(0.5f, GameTime.getSpeed());
        GameTime.faster();
        GameTime.faster();
        GameTime.faster();
        Assert.Equal(2f, GameTime.getSpeed());

        // The clock only advances once a GameTime component exists; the 0.5 s frame adds exactly
        // 0.5 to timeElapsed.
        GameObject game = new GameObject("Game");
        game.AddComponent<GameTime>();
        Host.runFrame(0.5f);
        Assert.Equal(0.5f, GameTime.timeElapsed, 3);
        // While paused, a frame yields zero deltaTime, sets Time.timeScale to 0 and leaves
        // timeElapsed at 0.5. The pause is lifted again before the range checks.
        GameTime.pause(true);
        Host.runFrame(0.5f);
        Assert.Equal(0f, GameTime.deltaTime);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0.5f, GameTime.timeElapsed, 3);
        GameTime.pause(false);

        GameTime.setSpeed(8);
        // Speed is read only after a GUI pass, where the slider pulls 8 back down to 2.
        Scene.gui();
        Assert.Equal(2f, GameTime.getSpeed());
        // Cheat mode with debugging widens the slider's range, to 4 at the top and 1/16 at the
        // bottom.
        game.AddComponent<CheatMode>().debugging = true;
        GameTime.setSpeed(8);
        Scene.gui();
        Assert.Equal(4f, GameTime.getSpeed());
        GameTime.setSpeed(0.01f);
        Scene.gui();
        Assert.Equal(1 / 16f, GameTime.getSpeed());
    }

    /// <summary>
    /// Counts its callbacks and, when leaves is set, unregisters itself from inside its own
    /// callback, so a dispatch has to cope with its observer list changing.
    /// </summary>
    private class Recorder : EventObserver {
        public int calls;
        public bool leaves;

        public void onEvent(Events eventType) {
            calls++;
            if (leaves) {
                EventDispatcher.remove(eventType, this);
            }
        }
    }

    [Fact]
    public void aDispatchReachesThatEventsObserversEvenWhenOneLeaves() {
        Scene.clear();
        Recorder leaving = new Recorder { leaves = true };
        Recorder staying = new Recorder();
        Recorder other = new Recorder();
        // Staying is registered after leaving, so it would be the observer skipped if removal
        // during a dispatch shifted the list. Other listens to an event that is never dispatched.
        EventDispatcher.listenForEvent(Events.LevelWon, leaving);
        EventDispatcher.listenForEvent(Events.LevelWon, staying);
        EventDispatcher.listenForEvent(Events.LevelStarted, other);
        EventDispatcher.dispatch(Events.LevelWon);
        EventDispatcher.dispatch(Events.LevelWon);
        Assert.Equal(1, leaving.calls);
        Assert.Equal(2, staying.calls);
        Assert.Equal(0, other.calls);
    }

    /// <summary>
    /// Each side loses one unit; then the winner's unit stands in the loser's base region.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void aLevelEndsOnTheGameOverScreenWithItsFigures(bool localWins) {
        Player[] players = Scene.battle();
        Player winner = players[localWins ? 0 : 1];
        Player loser = players[localWins ? 1 : 0];
        // With a 2 s production time, the 2.05 s run lets each base build its first unit.
        winner.GetComponent<Production>().productionTime = 2;
        loser.GetComponent<Production>().productionTime = 2;
        Scene.run(2.05f);
        // The loser's production is turned off, so its destroyed unit is not replaced. The
        // winner's killed unit is rebuilt during the 10 s run and is the one moved onto the
        // loser's base.
        loser.production.enabled = false;
        ((MobileUnit) loser.production.units[0]).damage(1);
        ((MobileUnit) winner.production.units[0]).damage(1);
        Scene.run(10);
        ((MobileUnit) winner.production.units[0]).transform.position = loser.getBaseNode().transform.position;
        // At most 200 frames, or 10 s, are run. A win that never comes then fails at the next
        // assertion instead of looping forever.
        for (int frame = 0; frame < 200 && Object.FindObjectOfType<GameOverScreen>() == null; frame++) {
            Host.runFrame(Scene.FRAME);
        }

        GameOverScreen screen = Object.FindObjectOfType<GameOverScreen>();
        Assert.True(screen.enabled);
        // About 2.05 s, 10 s and the wait for the win add up to between 15 and 16 s.
        Assert.InRange(screen.timePlayed, 15, 16);
        // Samples at the start, at 10 s and at the win: the local player's base region, then both.
        Assert.Equal(localWins ? new[] { 0, 2, 4 } : new[] { 0, 0, 0 }, screen.controlPercent);
        Assert.Equal(Color.red, screen.playerColor);
        Assert.Equal(Color.blue, screen.opponentColor);
        string drawn = Scene.gui();
        Assert.Contains(localWins ? "You won!" : "You lost!", drawn);
        // The play time stays under a minute, so the minutes field shows 0.
        Assert.Contains("Time played: 0:" + screen.timePlayed, drawn);
        Assert.Contains("Units lost: 1", drawn);
        Assert.Contains("Units destroyed: 1", drawn);
        Assert.Equal(localWins ? 1 : 0, Campaign.getCurrent().levelsCompleted);
    }

    [Fact]
    public void theFirstAIManagerOutlivesALevelLoadAndTheNewOneIsRemoved() {
        Scene.battle();
        AIandUnitManager first = Object.FindObjectOfType<AIandUnitManager>();
        // Loading the battle again builds a second manager. Only the first one may remain, and
        // Assert.Single returns it for the identity check.
        Application.LoadLevel(Scenes.BATTLE);
        Assert.Same(first, Assert.Single(Object.FindObjectsOfType<AIandUnitManager>()));
    }

    /// <summary>
    /// The object stays inactive while the fields are set, so the component's activation callbacks
    /// already see the text, platform and timing.
    /// </summary>
    private static void hint(string text, Platform platform) {
        GameObject gameObject = new GameObject("Hint");
        gameObject.SetActive(false);
        Tutorial tutorial = gameObject.AddComponent<Tutorial>();
        tutorial.text = text;
        tutorial.platform = platform;
        tutorial.delaySeconds = 1;
        tutorial.durationSeconds = 2;
        gameObject.SetActive(true);
    }

    [Fact]
    public void aHintShowsAfterItsTriggerAndDelayForItsDurationOnItsPlatform() {
        Scene.clear();
        hint("Short hint", Platform.Both);
        hint("A hint for handhelds only", Platform.Handheld);
        hint("A much longer hint that needs a wider label", Platform.Desktop);
        // Time alone shows nothing: a hint's delay counts only from LevelStarted.
        Scene.run(2);
        Assert.DoesNotContain("GUI.Label", Scene.gui());
        EventDispatcher.dispatch(Events.LevelStarted);
        // At 0.9 s the 1 s delay has not passed; at 1.1 s it has.
        Scene.run(0.9f);
        Assert.DoesNotContain("GUI.Label", Scene.gui());
        Scene.run(0.2f);
        string drawn = Scene.gui();
        // The label is wider for the longer text. The handheld hint stays hidden on this run.
        Assert.Contains("width:480.00, height:30.00) Short hint", drawn);
        Assert.Contains("width:800.00, height:30.00) A much longer", drawn);
        Assert.DoesNotContain("handhelds", drawn);
        // At 3.1 s after the trigger, the 1 s delay plus the 2 s duration are over.
        Scene.run(2);
        Assert.DoesNotContain("GUI.Label", Scene.gui());
    }

    [Fact]
    public void healthBarsFollowHealthAndSkipCloakedAndDeadUnits() {
        Player[] players = Scene.battle();
        players[0].GetComponent<Production>().startingUnits[1] = UnitType.Cloaker;
        players[1].GetComponent<Production>().productionTime = 2;
        Scene.run(4.2f);
        ((MobileUnit) players[1].production.units[0]).damage(0.5f);
        ((MobileUnit) players[1].production.units[1]).damage(1);
        // The local fast attacker stands by its cloaker; the cloaker and the hurt unit get bars.
        string[] bars = Scene.gui().Split('\n').Where(line => line.StartsWith("GUI.DrawTexture")).ToArray();
        // The dead unit draws no bar. The cloaker's bar at full health is 38 wide and the hurt
        // unit's bar at half health is 19 wide.
        Assert.Equal(2, bars.Length);
        Assert.Contains("width:38.00", bars[0]);
        Assert.Contains("width:19.00", bars[1]);
    }
}
