/*
 * Steers the player's mobile units one at a time, at a limited rate, according to the goal stored
 * for each. Every action refreshes the active unit list, drops reservations held by units no
 * longer in it, advances a round-robin index and dispatches that unit's goal to a steering
 * routine. These routines share state across calls: polygons reserved by units, per-unit capture
 * lock times, the last unit sent exploring with its target, and each unit's followers list, which
 * is cleared once per full pass. Several routines first let the unit sidestep an oncoming friend,
 * and skip their own move when it does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Expert managing AI units.
/// </summary>
class SteeringExpert : AbstractUnitControlExpert {

    /// <summary>
    /// Constant defining the maximum followers of an unit.
    /// </summary>
    public const int maxFollowers = 3;

    /// <summary>
    /// Game time of the last action; together with timeBetweenActions it throttles run.
    /// </summary>
    private float lastActionTime = 0f;
    internal float timeBetweenActions;
    /// <summary>
    /// Index of the last unit steered. It is incremented before use, so a pass starts at index 1
    /// and wraps to 0.
    /// </summary>
    private int nextUnitToMove = 0;
    /// <summary>
    /// Refreshed at each action and also read by getBestLeader and getNearestFriend, so they see
    /// the same list as the current action.
    /// </summary>
    private List<MobileUnit> units;
    /// <summary>
    /// The last unit sent by exploreAwayFromOtherExplorer and the target it was given; other units
    /// near it are sent away from both.
    /// </summary>
    private MobileUnit explorer;
    private Vector3 explorerDestination;
    /// <summary>
    /// The polygon each unit is heading for, to capture or to hide at. A polygon held here is
    /// skipped by other units choosing capture targets.
    /// </summary>
    private Dictionary<Unit, Map.Polygon> unitToPolygon = new Dictionary<Unit, Map.Polygon>();
    /// <summary>
    /// Game time until which a unit's capture target is kept without re-evaluation.
    /// </summary>
    private Dictionary<Unit, float> updateCaptureTime = new Dictionary<Unit, float>();

    public SteeringExpert(Blackboard blackboard, float actionsPerSecond)
        : base(blackboard) {
        // A non-positive rate gives zero spacing, so run acts on every call in which time has
        // advanced. Example: 4 actions per second gives 0.25 seconds between actions.
        if (actionsPerSecond <= 0) {
            this.timeBetweenActions = 0;
        }
        else {
            this.timeBetweenActions = 1.0f / actionsPerSecond;
        }
    }

    /// <summary>
    /// Run the expert.
    /// </summary>
    public override void run() {
        float now = Time.time;
        // The comparison is strict, so a call at the same instant as the last action does nothing,
        // even with zero spacing.
        if (now - lastActionTime > timeBetweenActions) {
            runOneAction();
            lastActionTime = now;
        }
    }

    private void runOneAction() {
        units = getActiveMobileUnits();
        // A unit that died or left the army frees the polygon it reserved.
        foreach (Unit reserver in new List<Unit>(unitToPolygon.Keys)) {
            if (!units.Contains(reserver as MobileUnit)) {
                unitToPolygon.Remove(reserver);
                updateCaptureTime.Remove(reserver);
            }
        }
        if (units.Count == 0) {
            return;
        }

        // The modulo keeps the index valid when units die between actions. Example with three
        // units: the steps go 1, 2, 0, 1 and so on.
        nextUnitToMove = (nextUnitToMove + 1) % units.Count;
        // Followers are reset when the index wraps, so the counts that getBestLeader reads are
        // rebuilt on each pass instead of piling up.
        if (nextUnitToMove == 0) {
            units.ForEach(obj => { obj.followers.Clear(); });
        }
        MobileUnit nextUnit = units[nextUnitToMove];
        steerUnit(nextUnit, getGoal(nextUnit));
    }

    /**
     * Move a unit (upon its goal).
     *
     * @param unit unit to steer
     * @param goal current goal of the unit
     */
    private void steerUnit(MobileUnit unit, AI.Goal goal) {
        // A goal with no case here leaves the unit's current destination unchanged.
        switch (goal) {
            case AI.Goal.Stop:
                unit.setDestination(unit.transform.position); //Stop
                break;
            case AI.Goal.Assault:
                Node enemyBase = blackboard.read(Blackboard.Field.EnemyBase) as Node;
                unit.setDestination(enemyBase.transform.position);
                AIDebug.showUnitDestination(unit, enemyBase.transform.position, Color.red);
                break;
            case AI.Goal.StealthAssault:
                steerStealthAssault(unit);
                break;
            case AI.Goal.Defend:
                // A sidestep replaces the trip home for this action.
                if (makeWayForFriend(unit)) break;
                Node base_ = (blackboard.read(Blackboard.Field.Me) as Player).getBaseNode();
                unit.setDestination(base_.transform.position);
                AIDebug.showUnitDestination(unit, base_.transform.position, Color.green);
                break;
            case AI.Goal.Explore:
                steerExplore(unit);
                break;
            case AI.Goal.Intercept:
                EnemyUnit[] enemies = blackboard.read(Blackboard.Field.EnemyUnits) as EnemyUnit[];
                EnemyUnit bestTarget = null;
                // Only a target scoring above zero beats the null start, which scores 0; with no
                // such target the unit explores instead.
                foreach (EnemyUnit target in enemies) {
                    if (suitableTarget(unit, target) > suitableTarget(unit, bestTarget)) {
                        bestTarget = target;
                    }
                }

                if (bestTarget != null) {
                    bestTarget.attackWith(unit);
                }
                else {
                    steerExplore(unit);
                }
                break;
            case AI.Goal.Group:
                group(unit);
                break;
            case AI.Goal.Withdraw:
                steerWithdraw(unit);
                break;
            case AI.Goal.Capture:
                steerCapture(unit);
                break;
        }            
    }

    /// <summary>
    /// Heads straight for the enemy base unless that line is not stealthy and a visible enemy is
    /// within 3. In that case it keeps its reserved polygon while that stays stealthy, and
    /// otherwise samples random polygons.
    /// </summary>
    private void steerStealthAssault(MobileUnit unit) {
        Node enemyBase = blackboard.read(Blackboard.Field.EnemyBase) as Node;
        Vector3 destination = enemyBase.transform.position;
        EnemyUnit nearestEnemy = getNearestEnemy(unit);
        if ((!isPositionStealthy(unit, destination)) && distanceToEnemy(unit, nearestEnemy) < 3) {
            Debug.DrawLine(unit.transform.position, destination, Color.black, 0.3f);

            if (unitToPolygon.ContainsKey(unit) && isPositionStealthy(unit, unitToPolygon[unit].transform.position)) {
                destination = unitToPolygon[unit].transform.position;
            }
            else {
                int index = 0;
                System.Random rand = new System.Random();
                Map.Polygon[] polygons = blackboard.read(Blackboard.Field.Polygons) as Map.Polygon[];
                // The loop does not stop at the first hit, so the last stealthy sample becomes
                // both the destination and the reservation. With no hit, the destination stays the
                // enemy base.
                for (int i = 0; i < 20; i++) {    //try 20 times to find a better position
                    index = rand.Next(polygons.Length);
                    if (isPositionStealthy(unit, polygons[index].transform.position)) {
                        destination = polygons[index].transform.position;
                        unitToPolygon[unit] = polygons[index];
                    }
                }
            }
        }
        unit.setDestination(destination);
        AIDebug.showUnitDestination(unit, destination, new Color(.5f, 0, 0));
    }

    /// <summary>
    /// A position passes only when three tests hold. By squared lengths it is no farther from the
    /// enemy base than the unit is, and it is not closer than 1 to the unit. The first unit-length
    /// step toward it also must not bring the unit nearer to any enemy lying within 2 of that step.
    /// Every listed enemy is tested, visible or not.
    /// </summary>
    private bool isPositionStealthy(MobileUnit unit, Vector3 pos) {
        EnemyUnit[] enemies = (blackboard.read(Blackboard.Field.EnemyUnits) as EnemyUnit[]);
        Vector3 enemyBase = (blackboard.read(Blackboard.Field.EnemyBase) as Node).transform.position;
        Vector3 unitPos = unit.transform.position;
        if (QuickMath.sqLength(enemyBase - unitPos) < QuickMath.sqLength(enemyBase - pos)) {
            return false;
        }
        if (QuickMath.closerThan(pos, unitPos, 1f)) {
            return false;
        }

        // Because the direction is normalised, nearPos lies one unit along the way to pos.
        Vector3 nearPos = unitPos + (pos - unitPos).normalized;
        foreach (EnemyUnit enemy in enemies) {
            if (QuickMath.closerThan(nearPos, enemy.getPosition(), 2f)
                && QuickMath.sqLength(enemy.getPosition() - nearPos) < QuickMath.sqLength(enemy.getPosition() - unitPos)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The score starts at 10 minus the whole-number distance and adds bonuses for favourable
    /// matchups, equal types, detectors and cloakers, unknown types and nearness to our base.
    /// Example: a fast attacker 4 away from a known ranged enemy 2.5 from our base scores 6 + 100 +
    /// 50 = 156. An unknown enemy 35 away and far from base scores 10 - 35 + 20 = -5, so it never
    /// beats having no target.
    /// </summary>
    private int suitableTarget(MobileUnit unit, EnemyUnit enemy) {
        if (enemy == null) {
            return 0;
        }
        int suitability = 10 - (int)distanceToEnemy(unit, enemy);
        if (enemy.isTypeKnown) {
            if ((unit is AttackerStrong && enemy.type == UnitType.AttackerFast)
                || (unit is AttackerFast && enemy.type == UnitType.AttackerRanged)
                || (unit is AttackerRanged && enemy.type == UnitType.AttackerStrong)
                || (unit is AttackerRanged && enemy.type == UnitType.Defender)) {
                suitability += 100;
            }
            if (unit.unitType() == enemy.type) {
                suitability += 50;
            }
            if ((unit is AttackerFast && enemy.type == UnitType.AttackerStrong)
                || (unit is AttackerFast && enemy.type == UnitType.Defender)
                || (unit is AttackerRanged && enemy.type == UnitType.AttackerFast)
                || (unit is AttackerStrong && enemy.type == UnitType.AttackerRanged)) {
                suitability -= 20;
            }
            if (enemy.type == UnitType.Detector || enemy.type == UnitType.Cloaker) {
                suitability += 100;
            }
        } else { //type is not known
            suitability += 20;
        }

        double distanceToBase = distanceToMyBase(enemy.getPosition());
        if (distanceToBase < 2) {
            suitability += 100;
        }
        else if (distanceToBase < 3) {
            suitability += 50;
        }
        else if (distanceToBase < 5) {
            suitability += 20;
        }
        return suitability;
    }

    private double distanceToEnemy(Unit unit, EnemyUnit enemy) {
        if (enemy == null) {
            // A large sentinel, so a missing enemy fails every nearness threshold in the callers.
            return 99999;
        }
        return (unit.transform.position - enemy.getPosition()).magnitude;
    }

    private double distanceToMyBase(Vector3 position) {
        Player me = blackboard.read(Blackboard.Field.Me) as Player;
        Node node = me.getBaseNode();
        Vector3 basePosition = node.transform.position;
        return (position - basePosition).magnitude;
    }

    /// <summary>
    /// Returns the sentinel 999 when either argument is missing.
    /// </summary>
    private double distanceToPolygon(Unit u, Map.Polygon p) {
        if (u == null || p == null) {
            return 999;
        }
       return (u.transform.position - p.transform.position).magnitude;
    }

    /// <summary>
    /// Returns the position of the first other attacker with health above 0.1, or the unit's own
    /// position when there is none.
    /// </summary>
    private Vector3 getOtherUnitPosition(Unit notThisOne) {
        List<MobileUnit> units = getActiveMobileUnits();
        foreach (MobileUnit unit in units) {
            if (unit is AttackerUnit && unit != notThisOne && unit.getHealth() > 0.1) {
                return unit.transform.position;
            }
        }
        return notThisOne.transform.position;
    }

    private void steerExplore(MobileUnit unit) {
        EnemyUnit enemy = getNearestEnemy(unit);
        // The && binds before the ||: the unit withdraws when the nearest visible enemy is within
        // 3, or within 4 for a detector. Units still moving with no trigger keep their course.
        if (distanceToEnemy(unit, enemy) < 3 || unit is Detector && distanceToEnemy(unit, enemy) < 4) {
            steerWithdraw(unit);
        }
        else if (makeWayForFriend(unit)) {
            return;
        }
        else if (isCloseToExplorer(unit)) {
            exploreAwayFromOtherExplorer(unit);
        }
        else if (!unit.isMoving()) {
            Map.Polygon destination = getRandomEnemyPolygon();
            unit.setDestination(destination.transform.position);
            AIDebug.showUnitDestination(unit, destination.transform.position, Color.blue);
        }
    }

    /// <summary>
    /// Only visible enemies count, and the result is null when none is visible.
    /// </summary>
    private EnemyUnit getNearestEnemy(MobileUnit unit) {
        EnemyUnit[] enemies = blackboard.read(Blackboard.Field.EnemyUnits) as EnemyUnit[];
        EnemyUnit closest = null;
        foreach (EnemyUnit enemy in enemies) {
            if (enemy.visible()) {
                if (closest == null || distanceToEnemy(unit, enemy) < distanceToEnemy(unit, closest)) {
                    closest = enemy;
                }
            }
        }

        return closest;
    }

    private bool isCloseToExplorer(MobileUnit unit) {
        // The explorer itself is never pushed away from its own position.
        if (explorer == null || explorer == unit) {
            return false;
        }
        double distance = (explorer.transform.position - unit.transform.position).magnitude;
        return (distance < 5);
    }

    private void exploreAwayFromOtherExplorer(MobileUnit unit) {
        List<Area> unexplored = blackboard.read(Blackboard.Field.UnexploredAreas) as List<Area>;
        Area better = null;
        // The area chosen is the one whose nearer distance, to either the explorer or its
        // destination, is largest. With a start of 0, better stays null unless some area has a
        // positive distance; with none, the unit keeps its course.
        double betterDesirability = 0;
        for (int i = 0; i < unexplored.Count; i++) {
            Area current = unexplored[i];
            double dist1 = (current.Position - explorer.transform.position).magnitude;
            double dist2 = (current.Position - explorerDestination).magnitude;
            double desirability = Math.Min(dist1, dist2);
            if (betterDesirability < desirability) {
                better = current;
                betterDesirability = desirability;
            }
        }
        if (better == null) {
            return;
        }
        // The chosen unit becomes the tracked explorer, so the next unit to come near it is pushed
        // away in turn.
        unit.setDestination(better.Position);
        explorer = unit;
        explorerDestination = better.Position;
        AIDebug.showUnitDestination(unit, better.Position, new Color(0, 0, .5f));
    }

    private Map.Polygon getRandomEnemyPolygon() {
        System.Random rand = new System.Random();
        int index = 0;
        Player opponent = blackboard.read(Blackboard.Field.Opponent) as Player;
        Map.Polygon[] polygons = blackboard.read(Blackboard.Field.Polygons) as Map.Polygon[];
        // If 30 samples find no opponent polygon, the last sample is returned whatever its owner.
        for (int i = 0; i < 30; i++) {    //try 30 times to find an enemy
            index = rand.Next(polygons.Length);
            if (polygons[index].getControllingPlayer() == opponent) {
                return polygons[index];
            }
        }

        return polygons[index];
    }

    private void group(MobileUnit unitToSteer) {
        if (makeWayForFriend(unitToSteer)) {
            return;
        }
        MobileUnit bestLeader = getBestLeader(unitToSteer);
        if (bestLeader == null) {
            Debug.LogWarning("Warning: unit set to group task has no valid unit to follow.");
            steerExplore(unitToSteer);
            return;
        }
        //Stop slightly behind the leader
        Vector3 direction = bestLeader.transform.position - unitToSteer.transform.position;
        // Places the follower 2 short of the leader, on the follower's side. Example: with the
        // leader 5 ahead along x, the destination is 3 ahead.
        Vector3 destination = bestLeader.transform.position - direction.normalized * 2;
        unitToSteer.setDestination(destination);
        // Registering raises this leader's follower count, which getBestLeader reads for the later
        // units of the same pass.
        bestLeader.followers.Add(unitToSteer);
        AIDebug.showUnitDestination(unitToSteer, destination, new Color(0, 0.4f, 0));
    }

    /**
     * Determines which of the units is to be followed.
     *
     * @param follower unit that follows someone
     * @return the best leader, or null if there is none
     */
    private MobileUnit getBestLeader(MobileUnit follower) {
        // Each candidate gets a goal bonus (explore or assault 12, intercept 8, capture 6). It
        // gains 5 with one or two followers, loses its follower count at three or more, and gains
        // 10 minus the whole distance when nearer than 10. Example: an exploring unit with one
        // follower 4 away scores 12 + 5 + 6 = 23. Starting at -1 means a candidate scoring below
        // zero is never chosen, so null is possible even when other units exist.
        MobileUnit bestLeader = null;
        int leaderSuitability = -1;
        int currentLeaderSuitability = 0;

        foreach (MobileUnit potentialLeader in units) {
            if (potentialLeader != follower) { //We don't want to follow ourself
                currentLeaderSuitability = 0;

                AI.Goal potentialLeaderMission = getGoal(potentialLeader);
                if (potentialLeaderMission == AI.Goal.Intercept) {
                    //If it is intercepting enemies prefer it as a leader
                    currentLeaderSuitability += 8;
                }
                //If it is searching for enemies even more strongly prefer it as a leader
                if (potentialLeaderMission == AI.Goal.Explore) {
                    currentLeaderSuitability += 12;
                }
                if (potentialLeaderMission == AI.Goal.Assault || potentialLeaderMission == AI.Goal.StealthAssault) {
                    currentLeaderSuitability += 12;
                }
                if (potentialLeaderMission == AI.Goal.Capture) { //The units that are searching for enemies may become
                                                                 //leaders of units, who search for something else.
                    currentLeaderSuitability += 6;
                }

                //Not to accumulate too large crowds follow unit which have free slots
                if (potentialLeader.followers.Count > 0 && potentialLeader.followers.Count < maxFollowers) {
                    currentLeaderSuitability += 5;
                }
                //If we have enough followers, discourage choosing such units as a new leader
                else if (potentialLeader.followers.Count >= maxFollowers) {
                    currentLeaderSuitability -= potentialLeader.followers.Count;
                }

                //To avoid staring at mission units, crowding them mustn't be rewarded,
                //so we focus on how close they are. We don't want the closest one to be our leader, but somehow nearer is better
                int dist = (int)(follower.transform.position - potentialLeader.transform.position).magnitude;
                if (dist < 10) {
                    currentLeaderSuitability += 10 - dist;
                }

                //As we didn't find a really good leader to follow yet choose this one at the mean time
                if (currentLeaderSuitability > leaderSuitability) {
                    leaderSuitability = currentLeaderSuitability;
                    bestLeader = potentialLeader;
                }
            }
        }
        return bestLeader;
    }

    private void steerWithdraw(MobileUnit unit) {
        if (makeWayForFriend(unit)) {
            return;
        }
        Player me = blackboard.read(Blackboard.Field.Me) as Player;
        Node node = me.getBaseNode();
        Vector3 basePosition = node.transform.position;
        Vector3 direction = basePosition - unit.transform.position;
        // Uses the same 2-short placement as grouping, measured toward our own base.
        Vector3 destination = basePosition - direction.normalized * 2;
        unit.setDestination(destination);
        AIDebug.showUnitDestination(unit, destination, new Color(.5f, .3f, 0));
    }

    /// <summary>
    /// Returns true only after giving the unit a one-unit sidestep, and callers then skip their own
    /// destination for this action. A sidestep needs the nearest friend within 1.4, with both units
    /// heading at each other within 30 degrees.
    /// </summary>
    private bool makeWayForFriend(MobileUnit unit) {
        MobileUnit friend = getNearestFriend(unit);
        if (friend == null) {
            return false;
        }
        Vector3 direction = friend.transform.position - unit.transform.position;
        if (direction.magnitude > 1.4) {
            return false;
        }

        Vector3 unitDirection = unit.getCurrentDirection();
        Vector3 friendDirection = friend.getCurrentDirection();
        if (Vector3.Angle(direction, unitDirection) < 30 && Vector3.Angle(-direction, friendDirection) < 30) {
            // The friend is predicted to move the current separation along its heading, and the
            // unit steps directly away from that point.
            friendDirection = friendDirection.normalized * direction.magnitude;
            Vector3 predictedPosition = friend.transform.position + friendDirection;
            Vector3 movementVector = unit.transform.position - predictedPosition;
            // A zero vector cannot be normalised, so a step along x is used instead.
            if (movementVector.magnitude == 0) {
                movementVector.x = 1;
            }
            // The sidestep is always a single unit long, and that spot is the one tested.
            movementVector.Normalize();
            
            // If the step lands on impassable map, the opposite step is tried; when both are
            // blocked, no sidestep happens.
            if (!Map.MapInspector.isMapPassable(unit.transform.position + movementVector)) {
                movementVector = -movementVector;
                if (!Map.MapInspector.isMapPassable(unit.transform.position + movementVector)) {
                    return false;
                }
            }
            unit.setDestination(unit.transform.position + movementVector);
            AIDebug.showUnitDestination(unit, unit.transform.position + movementVector, new Color(.7f, .7f, 0));
            return true;
        }
        return false;
    }

    private MobileUnit getNearestFriend(MobileUnit unit) {
        // Friends farther than 999 are ignored, and the result is null when the unit is alone.
        float friendDistance = 999;
        MobileUnit friend = null;

        foreach (MobileUnit friend_ in units) {
            if (friend_ != unit) { //We don't want to friend ourself
                float distance = (unit.transform.position - friend_.transform.position).magnitude;
                //If it is closer than the previous, save it
                if (distance < friendDistance) {
                    friend = friend_;
                    friendDistance = distance;
                }
            }
        }
        return friend;
    }

    /// <summary>
    /// A locked capture that is still valid keeps its course. With no capturable polygon, the unit
    /// falls back to stealth assault.
    /// </summary>
    private void steerCapture(MobileUnit unit) {
        if (isCapturingPolygon(unit)) {
            return;
        }

        Map.Polygon target = getTargetPolygon(unit);
        if (target == null) {
            steerStealthAssault(unit);
            return;
        }
        MobileUnit defendingUnit = target.getDefendingUnit();
        // A polygon defended by another player's unit sends the capturer at that defender, while
        // the debug line still points at the polygon.
        if (defendingUnit != null && defendingUnit.getPlayer() != (blackboard.read(Blackboard.Field.Me) as Player)) {
            unit.setDestination(defendingUnit.transform.position);
        }
        else {
            unit.setDestination(target.transform.position);
        }
        AIDebug.showUnitDestination(unit, target.transform.position, Color.cyan);
    }

    private bool isCapturingPolygon(MobileUnit unit) {
        Player me = blackboard.read(Blackboard.Field.Me) as Player;
        // Only a reservation on a polygon not yet ours, held by a unit that is still moving, can
        // be locked.
        if (unitToPolygon.ContainsKey(unit) && unitToPolygon[unit].getControllingPlayer() != me && unit.isMoving()) {
            // Each unit's capture target stays locked for about 2 seconds at a time. When its
            // window expires, the target is re-evaluated on that call.
            float lockedUntil;
            // A missing entry reads as 0, so the first check starts a window and returns false,
            // letting the target be re-evaluated. Example: at 10 s the lock becomes 12 s, and
            // calls up to 12 s return true.
            updateCaptureTime.TryGetValue(unit, out lockedUntil);
            if (GameTime.timeElapsed > lockedUntil) {
                updateCaptureTime[unit] = GameTime.timeElapsed + 2f;
            } else {
                AIDebug.showUnitDestination(unit, unitToPolygon[unit].transform.position, new Color(0, 0.6f, 0.6f));
                return true;
            }
        }
        return false;
    }

    private Map.Polygon getTargetPolygon(MobileUnit unit) {
        Player me = blackboard.read(Blackboard.Field.Me) as Player;
        Map.Polygon[] polygons = blackboard.read(Blackboard.Field.Polygons) as Map.Polygon[];
        EnemyUnit[] enemies = blackboard.read(Blackboard.Field.EnemyUnits) as EnemyUnit[];
        float polygonEvaluation = 0;
        float maxPolygonEvaluation = -999;
        Map.Polygon target = null;

        // Skips polygons we control and those reserved by another unit, while the unit's own
        // reservation stays eligible. The highest score wins, starting from -999.
        foreach (Map.Polygon p in polygons) {
            if (p.getControllingPlayer() != me && noOtherUnitGoingToPolygon(unit, p)) {
                polygonEvaluation = polygonDesirability(p, unit, enemies);
                if (polygonEvaluation > maxPolygonEvaluation) {
                    target = p;
                    maxPolygonEvaluation = polygonEvaluation;
                }
            }
        }

        // The chosen polygon is stored so it reserves the polygon. With none, the old entry is
        // cleared: a null entry would break the readers of this map.
        if (target == null) {
            unitToPolygon.Remove(unit);
        } else {
            unitToPolygon[unit] = target;
        }
        return target;
    }

    /**
     * If another unit is already going to the polygon poly, returns false, otherwise true.
     *
     * @param unit
     * @param poly
     */
    private bool noOtherUnitGoingToPolygon(MobileUnit unit, Map.Polygon poly) {
        return !unitToPolygon.ContainsValue(poly) // no unit is going to this one
            || unitToPolygon.ContainsKey(unit) && unitToPolygon[unit] == poly; //this is the unit's own polygon
    }

    private float polygonDesirability(Map.Polygon p, MobileUnit unit, EnemyUnit[] enemies) {
        float distToUnit = (p.transform.position - unit.transform.position).magnitude;
        // Example: a polygon 6 away with magnitude 1 scores 10 - 6 + 4 = 8, then 13 after the
        // bonus. A blocking enemy defender facing a non-ranged unit costs 10, leaving 3.
        float desirability = 10f - distToUnit + p.magnitude * 4;    //Polygons nearby are better.
                                                                    //Polygons close to battles or with weak defenders are preferred.
        if (desirability > -5) { // consider only desirable polygons
            desirability += 5;
            foreach (EnemyUnit e in enemies) {
                if (enemyBlockingTheWay(p, unit, e)) {
                    desirability -= 5;
                    // The && binds before the ||: a further 5 is lost for a defender unless our
                    // unit is ranged, or for a strong enemy against a fast unit.
                    if (e.type == UnitType.Defender && !(unit is AttackerRanged)
                         || e.type == UnitType.AttackerStrong && unit is AttackerFast) {
                        desirability -= 5;
                    }
                }
            }
        }

        return desirability;
    }

    private static bool enemyBlockingTheWay(Map.Polygon p, MobileUnit unit, EnemyUnit e) {
        // The && binds before the ||: an enemy blocks when it is within 2 of the polygon, or
        // within 3 of the unit and in front of it toward the polygon.
        return QuickMath.closerThan(e.getPosition(), p.transform.position, 2f)  //And they don't want us to conquer them
            || QuickMath.closerThan(e.getPosition(), unit.transform.position, 3f) //Or attack us
                && QuickMath.isInFrontOf(e.getPosition() - unit.transform.position, p.transform.position - unit.transform.position); // or that enemy
    }
}
