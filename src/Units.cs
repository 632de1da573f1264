using UnityEngine;
using System.Collections.Generic;
using Game;

/// <summary>
/// The unit classes bear these names, so a unit can be made from its type's name.
/// </summary>
public enum UnitType { AttackerFast, AttackerStrong, AttackerRanged, Defender, Detector, Cloaker, Commander };

/// <summary>
/// What a production slot holds: a VirtualUnit not built yet, or a MobileUnit.
/// </summary>
public interface IUnit {
    UnitType unitType();
}

public class VirtualUnit : IUnit {

    private UnitType type;
    private Player player;

    public VirtualUnit(UnitType type, Player player) {
        this.type = type;
        this.player = player;
    }

    public UnitType unitType() {
        return type;
    }
}

public abstract class Unit : MonoBehaviour, IUnit {

    /// <summary>
    /// From 0 to 1, 1 being whole.
    /// </summary>
    protected float health = 1;

    public float getHealth() {
        return health;
    }

    public abstract UnitType unitType();
}

/// <summary>
/// A unit that walks along the pathfinder's waypoints, and dies when its health runs out.
/// </summary>
public abstract class MobileUnit : Unit {

    public float speed = 2f;
    public List<MobileUnit> followers = new List<MobileUnit>();
    internal Player player;
    private List<GameObject> waypoints = new List<GameObject>();

    public Player getPlayer() {
        return player;
    }

    public void setDestination(Vector3 destination) {
        clearWaypoints();
        waypoints = Map.Pathfinder.getInstance().getPath(transform.position, destination);
    }

    private void clearWaypoints() {
        foreach (GameObject waypoint in waypoints) {
            Destroy(waypoint);
        }
        waypoints.Clear();
    }

    public bool isMoving() {
        return waypoints.Count > 0;
    }

    /// <summary>
    /// The unit vector toward the current waypoint, zero when standing.
    /// </summary>
    public Vector3 getCurrentDirection() {
        if (!isMoving()) {
            return Vector3.zero;
        }
        Vector3 direction = waypoints[0].transform.position - transform.position;
        direction.z = 0;
        return direction.normalized;
    }

    /// <summary>
    /// Hidden while a Cloaker of its own player is within cloaking range, unless a Detector of
    /// another player is as near.
    /// </summary>
    public bool isVisible() {
        bool cloaked = false;
        foreach (Cloaker cloaker in FindObjectsOfType<Cloaker>()) {
            cloaked |= cloaker != this && cloaker.player == player && isWithin(cloaker, Cloaker.RANGE);
        }
        foreach (Detector detector in FindObjectsOfType<Detector>()) {
            cloaked &= !(detector.player != player && isWithin(detector, Cloaker.RANGE));
        }
        return !cloaked;
    }

    internal void damage(float amount) {
        health -= amount;
        if (health <= 0 && gameObject.activeSelf) {
            gameObject.SetActive(false);
            clearWaypoints();
            GameStatistics.unitLost(player);
        }
    }

    protected bool isWithin(MobileUnit other, float range) {
        return Vector3.Distance(transform.position, other.transform.position) <= range;
    }

    protected virtual void Update() {
        if (!isMoving()) {
            return;
        }
        Vector3 toWaypoint = waypoints[0].transform.position - transform.position;
        toWaypoint.z = 0;
        float step = speed * GameTime.deltaTime;
        if (toWaypoint.magnitude <= step) {
            transform.position += toWaypoint;
            Destroy(waypoints[0]);
            waypoints.RemoveAt(0);
        } else {
            transform.position += toWaypoint.normalized * step;
        }
    }
}

/// <summary>
/// Hurts the nearest unit of another player within its attack range, every frame.
/// </summary>
public abstract class CombatUnit : MobileUnit {

    public float attackRange = 2f;
    public float damageRate = 0.25f;

    protected override void Update() {
        base.Update();
        MobileUnit target = null;
        float targetDistance = 0;
        foreach (MobileUnit other in FindObjectsOfType<MobileUnit>()) {
            float distance = Vector3.Distance(transform.position, other.transform.position);
            if (other.player != player && distance <= attackRange && (target == null || distance < targetDistance)) {
                target = other;
                targetDistance = distance;
            }
        }
        if (target != null) {
            target.damage(damageRate * GameTime.deltaTime);
        }
    }
}

public abstract class AttackerUnit : CombatUnit { }

public class AttackerFast : AttackerUnit {
    public override UnitType unitType() { return UnitType.AttackerFast; }
}

public class AttackerStrong : AttackerUnit {
    public override UnitType unitType() { return UnitType.AttackerStrong; }
}

public class AttackerRanged : AttackerUnit {
    public override UnitType unitType() { return UnitType.AttackerRanged; }
}

public class Defender : CombatUnit {
    public override UnitType unitType() { return UnitType.Defender; }
}

public class Commander : CombatUnit {
    public override UnitType unitType() { return UnitType.Commander; }
}

public class Detector : MobileUnit {
    public override UnitType unitType() { return UnitType.Detector; }
}

/// <summary>
/// Hides the other units of its player within its range.
/// </summary>
public class Cloaker : MobileUnit {

    internal const float RANGE = 3f;

    public override UnitType unitType() { return UnitType.Cloaker; }
}

/// <summary>
/// Marks a player's base.
/// </summary>
public class Node : MonoBehaviour { }
