using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the experts of one AI know and share, the units' goals among it. A field reads null while
/// unset.
/// </summary>
class Blackboard {

    public enum Field { Me, Opponent, EnemyBase, EnemyUnits, Polygons, UnexploredAreas, CurrentPlan, OpponentUnitFocus };

    private Dictionary<Field, object> fields = new Dictionary<Field, object>();
    internal Dictionary<Unit, AI.Goal> goals = new Dictionary<Unit, AI.Goal>();
    internal HashSet<Unit> priorityGoals = new HashSet<Unit>();

    public object read(Field field) {
        object value;
        fields.TryGetValue(field, out value);
        return value;
    }

    public void write(Field field, object value) {
        fields[field] = value;
    }
}

/// <summary>
/// The AI's record of one opponent unit, as it was last seen.
/// </summary>
class EnemyUnit {

    public UnitType type;
    public bool isTypeKnown;
    private Vector3 position;
    private bool seen;
    internal float lastSeen;

    public Vector3 getPosition() {
        return position;
    }

    /// <summary>
    /// Seen at the latest refresh.
    /// </summary>
    public bool visible() {
        return seen;
    }

    public void attackWith(MobileUnit unit) {
        unit.setDestination(position);
    }

    internal void refresh(MobileUnit unit) {
        seen = unit != null;
        if (seen) {
            position = unit.transform.position;
            type = unit.unitType();
            isTypeKnown = unit.isVisible();
            lastSeen = GameTime.timeElapsed;
        }
    }
}
