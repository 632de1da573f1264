/*
 * Assigns goals to the player's mobile units under a deception plan that moves through three
 * phases. The sealed run calls clearPriorities before each strategy run, so a unit that no branch
 * matches gets no setGoal call that round. Distract turns into PrepareAmbush once nine or more
 * units are active. PrepareAmbush turns into Attack when more units sit near enemies than march on
 * the base, and Attack lasts 15 seconds of game time. Falling below five units sends either of the
 * latter two phases back to Distract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base class for experts deciding strategy.
/// </summary>
abstract class AbstractStrategyExpert : AbstractUnitControlExpert {

    public AbstractStrategyExpert(Blackboard blackboard) : base(blackboard) { }

    protected abstract void runStrategy();

    /// <summary>
    /// Sealed so that every subclass clears first and supplies only runStrategy.
    /// </summary>
    public sealed override void run() {
        clearPriorities();
        runStrategy();
    }
}

/// <summary>
/// Expert responsible for the distraction plan.
/// </summary>
class DeceptionStrategyExpert : AbstractStrategyExpert {

    private List<MobileUnit> units;
    /// <summary>
    /// Computed once at the start of each run and read by the phase methods.
    /// </summary>
    private bool baseThreatened;
    private SubStrategy subStrategy = SubStrategy.Distract;
    /// <summary>
    /// Game time at which Attack began, checked against the 15 second limit.
    /// </summary>
    private double attackTime = -999;
    private enum SubStrategy { Distract, PrepareAmbush, Attack }


    public DeceptionStrategyExpert(Blackboard blackboard)
            : base(blackboard) { }

    protected override void runStrategy() {
        this.baseThreatened = isBaseThreatened();
        switch (subStrategy) {
            case SubStrategy.Attack:
                attack();
                break;
            case SubStrategy.PrepareAmbush:
                prepareAmbush();
                break;
            default:
                distract();
                break;
        }
    }

    /// <summary>
    /// Checks run in order and a unit takes the first branch that matches. Detectors explore, the
    /// first cloaker groups and later ones explore, and units with health below 0.5 defend,
    /// withdraw or capture. Among healthy fast attackers the first captures and the second
    /// stealth-assaults.
    /// </summary>
    private void distract() {
        units = getActiveMobileUnits();
        bool gotFast = false;
        bool gotStealth = false;
        bool gotCloaker = false;
        bool gotOneExplorer = false;
        // set goals
        foreach (Unit u in units) {
            if (u is Detector) {
                setGoal(u, AI.Goal.Explore, true);
            }
            else if (u is Cloaker) {
                if (gotCloaker) {
                    setGoal(u, AI.Goal.Explore, true);
                } else {
                    setGoal(u, AI.Goal.Group, true);
                    gotCloaker = true;
                }
            }
            else if (u.getHealth() < 0.5) {
                if (this.baseThreatened) {
                    setGoal(u, AI.Goal.Defend, true);
                }
                else if (isNearEnemy(u, 3)) {
                    setGoal(u, AI.Goal.Withdraw, true);
                }
                else {
                    setGoal(u, AI.Goal.Capture, true);
                }
                // A damaged unit also claims the capture slot, so the next healthy fast attacker
                // goes straight to stealth assault.
                gotFast = true;
            }
            else if (u is AttackerFast && !gotFast) {
                setGoal(u, AI.Goal.Capture, true);
                gotFast = true;
            }
            else if (u is AttackerFast && !gotStealth) {
                setGoal(u, AI.Goal.StealthAssault, true);
                gotStealth = true;
            }
            else if (u is AttackerRanged) {
                setGoal(u, AI.Goal.Intercept, true);
            }
            else if (this.baseThreatened) {
                setGoal(u, AI.Goal.Defend, true);
            }
            else if (!gotOneExplorer) {
                setGoal(u, AI.Goal.Explore, true);
                gotOneExplorer = true;
            }
        }

        // The switch takes effect on the next run, and the goals set above still apply.
        if (units.Count >= 9) {
            this.subStrategy = SubStrategy.PrepareAmbush;
            Debug.Log("Prepare ambush");
        }

    }

    private void prepareAmbush() {
        units = getActiveMobileUnits();
        int stay = 0;
        int go = 0;
        // set goals
        foreach (Unit u in units) {
            // Near means within 5 of any listed enemy: within 3 the unit pulls back, otherwise it
            // gathers.
            if (isNearEnemy(u, 5)) {
                stay++;
                if (isNearEnemy(u, 3)) {
                    setGoal(u, AI.Goal.Withdraw, true);
                }
                else {
                    setGoal(u, AI.Goal.Group, true);
                }
            }
            else {
                go++;
                setGoal(u, AI.Goal.Assault, true);
            }
        }

        // Example: 6 units with 4 near enemies gives stay 4 against go 2, so the attack starts and
        // its time is recorded.
        if (stay > go) {
            this.subStrategy = SubStrategy.Attack;
            this.attackTime = GameTime.timeElapsed;
            Debug.Log("Attack");
        }


        // This is checked after the attack switch, so with fewer than five units Distract wins
        // even when stay exceeds go.
        if (units.Count < 5) {
            this.subStrategy = SubStrategy.Distract;
        }
    }

    private void attack() {
        units = getActiveMobileUnits();
        // set goals
        foreach (Unit u in units) {
            // Combat units with health above 0.1 intercept, and every other unit gathers.
            if (u is CombatUnit && u.getHealth() > 0.1f) {
                setGoal(u, AI.Goal.Intercept, true);
            }
            else {
                setGoal(u, AI.Goal.Group, true);
            }
        }

        // attackTime is set on entering Attack, so the 15 seconds count from that moment.
        if (GameTime.timeElapsed > (attackTime + 15) || units.Count < 5) {
            this.subStrategy = SubStrategy.Distract;
        }
    }

    private bool isBaseThreatened() {
        Node home = (blackboard.read(Blackboard.Field.Me) as Player).getBaseNode();
        if (home == null) { // node collection not yet initialized
            return false;
        }
        // Any listed enemy within 6 of our base counts as a threat.
        EnemyUnit[] enemies = blackboard.read(Blackboard.Field.EnemyUnits) as EnemyUnit[];
        foreach (EnemyUnit enemy in enemies) {
            if (QuickMath.closerThan(enemy.getPosition(), home.transform.position, 6f)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The test is strict, so an enemy exactly maxDistance away does not count; every listed enemy
    /// is tested, visible or not.
    /// </summary>
    private bool isNearEnemy(Unit unit, int maxDistance) {
        EnemyUnit[] enemies = blackboard.read(Blackboard.Field.EnemyUnits) as EnemyUnit[];
        foreach (EnemyUnit enemy in enemies) {
            if (distance(unit, enemy) < maxDistance) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Straight-line distance between the unit's transform and the enemy's reported position.
    /// </summary>
    private float distance(Unit first, EnemyUnit second) {
        return Vector3.Distance(first.transform.position, second.getPosition());
    }

}
