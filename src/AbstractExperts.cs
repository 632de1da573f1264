using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An expert of the AI: it reads and writes the blackboard when it runs.
/// </summary>
abstract class AbstractExpert {

    protected Blackboard blackboard;

    public AbstractExpert(Blackboard blackboard) {
        this.blackboard = blackboard;
    }

    public abstract void run();
}

/// <summary>
/// Base class for experts giving the AI's units their goals.
/// </summary>
abstract class AbstractUnitControlExpert : AbstractExpert {

    public AbstractUnitControlExpert(Blackboard blackboard) : base(blackboard) { }

    /// <summary>
    /// The built units of the AI's queue whose objects are active.
    /// </summary>
    protected List<MobileUnit> getActiveMobileUnits() {
        List<MobileUnit> units = new List<MobileUnit>();
        Production production = (blackboard.read(Blackboard.Field.Me) as Player).production;
        if (production != null) {
            foreach (IUnit unit in production.units) {
                MobileUnit mobileUnit = unit as MobileUnit;
                if (mobileUnit != null && mobileUnit.gameObject.activeSelf) {
                    units.Add(mobileUnit);
                }
            }
        }
        return units;
    }

    protected AI.Goal getGoal(MobileUnit unit) {
        AI.Goal goal;
        return blackboard.goals.TryGetValue(unit, out goal) ? goal : AI.Goal.Stop;
    }

    /// <summary>
    /// A goal set with priority is not replaced by one set without, until clearPriorities().
    /// </summary>
    protected void setGoal(Unit unit, AI.Goal goal, bool priority) {
        if (!priority && blackboard.priorityGoals.Contains(unit)) {
            return;
        }
        blackboard.goals[unit] = goal;
        if (priority) {
            blackboard.priorityGoals.Add(unit);
        }
    }

    protected void clearPriorities() {
        blackboard.priorityGoals.Clear();
    }
}

static class QuickMath {

    /// <summary>
    /// Compares squared lengths, which spares the root.
    /// </summary>
    public static bool closerThan(Vector3 a, Vector3 b, float distance) {
        return sqLength(a - b) < distance * distance;
    }

    public static float sqLength(Vector3 vector) {
        return vector.sqrMagnitude;
    }

    public static bool isInFrontOf(Vector3 vector, Vector3 direction) {
        return Vector3.Dot(vector, direction) > 0;
    }
}

static class AIDebug {

    /// <summary>
    /// A debug line from the unit to its destination, in cheat mode only.
    /// </summary>
    public static void showUnitDestination(Unit unit, Vector3 destination, Color color) {
        if (CheatMode.isDebugging()) {
            Debug.DrawLine(unit.transform.position, destination, color);
        }
    }
}
