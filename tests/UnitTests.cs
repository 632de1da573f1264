/*
 * Tests for unit production and unit behaviour. Production is checked for filling its slots with
 * virtual units, building one unit every 2 s, switching a slot and rebuilding dead units. Units
 * are checked for walking around the wall, cloaking and detection, and attacking the nearest
 * enemy.
 */
using UnityEngine;
using Game;
using Xunit;
using Object = UnityEngine.Object;

public class UnitTests {

    [Fact]
    public void productionFillsBuildsSwitchesAndRebuildsTheDead() {
        Player red = Scene.battle()[0];
        Host.runFrame(Scene.FRAME);
        Production production = red.production;
        // After one frame, every slot holds a virtual unit, with a detector in slot 9.
        Assert.All(production.units, unit => Assert.IsType<VirtualUnit>(unit));
        Assert.Equal(UnitType.Detector, production.units[9].unitType());

        Scene.run(2);
        MobileUnit first = Assert.IsType<AttackerFast>(production.units[0]);
        Assert.True(first.transform.position == red.getBaseNode().transform.position);

        // At 2.9 s the switch of slot 1 is still pending, and the slot holds an already built fast
        // attacker. After 0.2 s more, the slot becomes a virtual cloaker and the old unit is
        // destroyed. Unity's == reports a destroyed object as null.
        production.switchUnit(new VirtualUnit(UnitType.Cloaker, red), 1);
        Scene.run(2.9f);
        Assert.Equal(1, production.getSwitchPosition());
        MobileUnit switchedOut = Assert.IsType<AttackerFast>(production.units[1]);
        Scene.run(0.2f);
        Assert.Equal(-1, production.getSwitchPosition());
        Assert.Equal(UnitType.Cloaker, Assert.IsType<VirtualUnit>(production.units[1]).unitType());
        Assert.True(switchedOut == null);

        first.damage(1);
        // A killed unit is deactivated, and production builds a new instance in its slot 2 s
        // later.
        Assert.False(first.gameObject.activeSelf);
        Scene.run(2);
        MobileUnit rebuilt = Assert.IsType<AttackerFast>(production.units[0]);
        Assert.NotSame(first, rebuilt);
        Assert.True(rebuilt.gameObject.activeSelf);
        EventDispatcher.dispatch(Events.LevelWon);
        Assert.Equal(1, Object.FindObjectOfType<GameOverData>().unitsLost);
    }

    [Fact]
    public void unitsWalkAroundTheWallFightTheNearestEnemyAndHideByACloaker() {
        Player[] players = Scene.map();
        MobileUnit walker = Scene.unit(players[0], UnitType.Detector, 5, 5);
        walker.setDestination(Scene.v(15, 5));
        for (int frame = 0; frame < 1000 && walker.isMoving(); frame++) {
            Host.runFrame(Scene.FRAME);
            Vector3 position = walker.transform.position;
            // No frame of the walk may enter the wall's band around x = 10 below y = 12.1.
            Assert.False(position.x > 9.4f && position.x < 10.6f && position.y < 12.1f);
        }
        Assert.True(Vector3.Distance(walker.transform.position, Scene.v(15, 5)) < 0.01f);

        MobileUnit hidden = Scene.unit(players[0], UnitType.AttackerStrong, 5, 15);
        Scene.unit(players[0], UnitType.Cloaker, 6, 15);
        // A cloaker 1 away hides the unit, and an enemy detector 3 away reveals it again.
        Assert.False(hidden.isVisible());
        Scene.unit(players[1], UnitType.Detector, 8, 15);
        Assert.True(hidden.isVisible());

        Scene.unit(players[0], UnitType.AttackerFast, 25, 5);
        MobileUnit near = Scene.unit(players[1], UnitType.Detector, 26, 5);
        MobileUnit far = Scene.unit(players[1], UnitType.Detector, 26.5f, 5);
        Scene.run(1);
        // The fast attacker hits the detector 1 away, not the one 1.5 away, taking a quarter of
        // its health in 1 s.
        Assert.Equal(0.75f, near.getHealth(), 2);
        Assert.Equal(1f, far.getHealth());
    }
}
