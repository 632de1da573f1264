using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Map;
using Xunit;
using Object = UnityEngine.Object;

public class AITests {

    private static Blackboard blackboard(Player me, Player opponent) {
        Blackboard blackboard = new Blackboard();
        blackboard.write(Blackboard.Field.Me, me);
        blackboard.write(Blackboard.Field.Opponent, opponent);
        blackboard.write(Blackboard.Field.EnemyBase, opponent.getBaseNode());
        blackboard.write(Blackboard.Field.Polygons, Object.FindObjectsOfType<Polygon>());
        blackboard.write(Blackboard.Field.EnemyUnits, new EnemyUnit[0]);
        blackboard.write(Blackboard.Field.UnexploredAreas, new List<Area>());
        return blackboard;
    }

    private static EnemyUnit seen(MobileUnit unit) {
        EnemyUnit record = new EnemyUnit();
        record.refresh(unit);
        return record;
    }

    [Fact]
    public void productionFollowsThePlanThenTheFocusOneSwitchAtATime() {
        Player red = Scene.battle()[0];
        Production production = red.GetComponent<Production>();
        production.switchTime = 0;
        Host.runFrame(Scene.FRAME);
        Blackboard board = new Blackboard();
        board.write(Blackboard.Field.Me, red);
        board.write(Blackboard.Field.CurrentPlan, AI.Plan.Rush);
        ProductionExpert expert = new ProductionExpert(board);

        // Rush wants a fourth fast attacker: the first slot the plan does not need.
        expert.run();
        Assert.Equal(3, production.getSwitchPosition());
        board.write(Blackboard.Field.CurrentPlan, AI.Plan.Wall);
        expert.run();
        Host.runFrame(Scene.FRAME);
        Assert.Equal(UnitType.AttackerFast, production.units[3].unitType());
        Assert.Equal(UnitType.Detector, production.units[9].unitType());

        // Wall wants a third defender: the last slot it does not need.
        expert.run();
        Assert.Equal(9, production.getSwitchPosition());
        Host.runFrame(Scene.FRAME);
        Assert.Equal(UnitType.Defender, production.units[9].unitType());

        // Against strong attackers a commander comes first, but it is not available here.
        board.write(Blackboard.Field.OpponentUnitFocus, UnitType.AttackerStrong);
        production.availableUnits = production.availableUnits.Where(type => type != UnitType.Commander).ToArray();
        expert.run();
        Host.runFrame(Scene.FRAME);
        Assert.Equal(3, production.units.Count(unit => unit.unitType() == UnitType.AttackerRanged));
        Assert.DoesNotContain(production.units, unit => unit.unitType() == UnitType.Commander);
    }

    private static void steer(SteeringExpert expert, Blackboard board, MobileUnit unit, AI.Goal goal) {
        board.goals[unit] = goal;
        Host.runFrame(Scene.FRAME);
        expert.run();
        Scene.walk(unit);
    }

    [Fact]
    public void steeringSendsEachGoalWhereItLeads() {
        Player[] players = Scene.map();
        Blackboard board = blackboard(players[0], players[1]);
        SteeringExpert expert = new SteeringExpert(board, 0);

        // Two capturers: the most desirable free region, and the next for the second one.
        MobileUnit first = Scene.unit(players[0], UnitType.AttackerFast, 5, 5);
        MobileUnit second = Scene.unit(players[0], UnitType.AttackerFast, 5, 5.5f);
        Scene.army(players[0], first, second);
        board.goals[first] = AI.Goal.Capture;
        board.goals[second] = AI.Goal.Capture;
        Host.runFrame(Scene.FRAME);
        expert.run();
        Host.runFrame(Scene.FRAME);
        expert.run();
        Scene.walk(first);
        Scene.walk(second);
        float[] heights = { first.transform.position.y, second.transform.position.y };
        Assert.Equal(new[] { 5f, 15f }, heights.OrderBy(y => y).Select(y => (float) Math.Round(y)));
        // The upper one dies: its region is free for a new capturer.
        (first.transform.position.y > second.transform.position.y ? first : second).gameObject.SetActive(false);
        MobileUnit third = Scene.unit(players[0], UnitType.AttackerFast, 5, 14);
        Scene.army(players[0], first, second, third);
        steer(expert, board, third, AI.Goal.Capture);
        Assert.True(Vector3.Distance(third.transform.position, Scene.v(5, 15)) < 0.01f);

        MobileUnit unit = Scene.unit(players[0], UnitType.AttackerFast, 5, 15);
        Scene.army(players[0], unit);
        steer(expert, board, unit, AI.Goal.Assault);
        Assert.True(Vector3.Distance(unit.transform.position, Scene.v(25, 15)) < 0.01f);
        steer(expert, board, unit, AI.Goal.Withdraw);
        Assert.Equal(2f, Vector3.Distance(unit.transform.position, Scene.v(5, 5)), 2);
        steer(expert, board, unit, AI.Goal.Defend);
        Assert.True(Vector3.Distance(unit.transform.position, Scene.v(5, 5)) < 0.01f);

        // A known detector scores above a nearer fast attacker.
        MobileUnit detector = Scene.unit(players[1], UnitType.Detector, 5, 12);
        board.write(Blackboard.Field.EnemyUnits, new[] { seen(Scene.unit(players[1], UnitType.AttackerFast, 8, 5)), seen(detector) });
        steer(expert, board, unit, AI.Goal.Intercept);
        Assert.True(Vector3.Distance(unit.transform.position, detector.transform.position) < 0.01f);

        // With every region held, a capturer goes for the enemy base by stealth, each time.
        foreach (Polygon region in Object.FindObjectsOfType<Polygon>()) {
            region.setControllingPlayer(players[0]);
        }
        steer(expert, board, unit, AI.Goal.Capture);
        steer(expert, board, unit, AI.Goal.Capture);
        Assert.True(Vector3.Distance(unit.transform.position, Scene.v(25, 15)) < 0.01f);
    }

    [Fact]
    public void deceptionDistractsThenAmbushesThenAttacksForFifteenSeconds() {
        Player[] players = Scene.map();
        new GameObject("Game").AddComponent<GameTime>();
        UnitType[] types = {
            UnitType.Detector, UnitType.Cloaker, UnitType.Cloaker, UnitType.AttackerFast, UnitType.AttackerFast,
            UnitType.AttackerRanged, UnitType.AttackerStrong, UnitType.AttackerStrong, UnitType.AttackerFast
        };
        MobileUnit[] units = types.Select(type => Scene.unit(players[0], type, 15, 5)).ToArray();
        units[7].damage(0.6f);
        Scene.army(players[0], units.Take(8).ToArray());
        Blackboard board = blackboard(players[0], players[1]);
        DeceptionStrategyExpert expert = new DeceptionStrategyExpert(board);
        Func<MobileUnit, AI.Goal> goal = unit => board.goals[unit];

        expert.run();
        Assert.Equal(new[] { AI.Goal.Explore, AI.Goal.Group, AI.Goal.Explore, AI.Goal.Capture, AI.Goal.StealthAssault,
            AI.Goal.Intercept, AI.Goal.Explore, AI.Goal.Capture }, units.Take(8).Select(goal));

        // Nine units move on to the ambush, and with no enemy near all of them go.
        Scene.army(players[0], units);
        expert.run();
        expert.run();
        Assert.All(units, unit => Assert.Equal(AI.Goal.Assault, goal(unit)));

        // An enemy seen among them: all hold, so the attack starts.
        MobileUnit enemy = Scene.unit(players[1], UnitType.Detector, 15, 5);
        board.write(Blackboard.Field.EnemyUnits, new[] { seen(enemy) });
        enemy.transform.position = Scene.v(25, 15);
        expert.run();
        Assert.All(units, unit => Assert.Equal(AI.Goal.Withdraw, goal(unit)));
        expert.run();
        Assert.Equal(AI.Goal.Group, goal(units[0]));
        Assert.Equal(AI.Goal.Intercept, goal(units[3]));

        Scene.run(14);
        expert.run();
        expert.run();
        Assert.Equal(AI.Goal.Group, goal(units[0]));
        Scene.run(1.2f);
        expert.run();
        expert.run();
        Assert.Equal(AI.Goal.Explore, goal(units[0]));
    }

    [Fact]
    public void theAIPlayerRecordsWhatItsUnitsSeeAndForgetsItLater() {
        Player[] players = Scene.battle();
        AIPlayer ai = players[0].GetComponent<AIPlayer>();
        ai.plan = AI.Plan.None;
        ai.enabled = true;
        Scene.army(players[1]);
        MobileUnit[] fast = { Scene.unit(players[1], UnitType.AttackerFast, 8, 5), Scene.unit(players[1], UnitType.AttackerFast, 8, 4) };
        Scene.unit(players[1], UnitType.AttackerStrong, 5, 8);
        Scene.unit(players[1], UnitType.Cloaker, 5, 9);
        Scene.unit(players[1], UnitType.AttackerFast, 15, 15);
        Scene.run(2.1f);

        EnemyUnit[] records = ai.blackboard.read(Blackboard.Field.EnemyUnits) as EnemyUnit[];
        Assert.Equal(4, records.Length);
        Assert.False(records.Single(record => record.type == UnitType.AttackerStrong).isTypeKnown);
        Assert.Equal(UnitType.AttackerFast, ai.blackboard.read(Blackboard.Field.OpponentUnitFocus));
        List<Area> unexplored = ai.blackboard.read(Blackboard.Field.UnexploredAreas) as List<Area>;
        Assert.Equal(5, unexplored.Count);
        Assert.DoesNotContain(unexplored, area => area.Position.x == 5 && area.Position.y == 5);

        foreach (MobileUnit unit in fast) {
            unit.transform.position = Scene.v(15, 15);
        }
        Scene.run(4.9f);
        Assert.Equal(4, (ai.blackboard.read(Blackboard.Field.EnemyUnits) as EnemyUnit[]).Length);
        Scene.run(0.3f);
        Assert.Equal(2, (ai.blackboard.read(Blackboard.Field.EnemyUnits) as EnemyUnit[]).Length);
        Assert.Equal(UnitType.Cloaker, ai.blackboard.read(Blackboard.Field.OpponentUnitFocus));
    }
}
