/*
 * Keeps the player's production queue matched to a wish list of unit types, taken from the
 * opponent's unit focus when one is stored and from the current plan otherwise. Each run matches
 * queued units against the list entry by entry, so a type repeated in a list acts as a count. It
 * then asks production to switch one slot to the first missing type that is available. Slots are
 * chosen so that units whose type is on the list are kept: fast attackers go to the front, and
 * defenders and commanders to the back. Nothing changes before production exists or while a switch
 * is under way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class <c>ProductionExpert</c> sets the production queue of its player, according to the current plan.
/// </summary>
class ProductionExpert : AbstractExpert {

    /// <summary>
    /// Used only to pick a random slot for types that have no fixed end of the queue.
    /// </summary>
    private System.Random rand = new System.Random();

    /// <summary>
    /// Each array is a wish list, and a type repeated n times asks for n queued units of it. The
    /// Steamroller, SearchAndDestroy and Wall lists hold ten entries, one for each slot the
    /// position helpers scan. Shorter lists leave the other slots free to be replaced.
    /// </summary>
    private readonly UnitType[] UNITS_RUSH = { UnitType.AttackerFast, UnitType.AttackerFast,
        UnitType.AttackerFast, UnitType.AttackerFast };
    private readonly UnitType[] UNITS_STEAMROLLER = { UnitType.AttackerFast, UnitType.AttackerFast, UnitType.AttackerFast,
        UnitType.AttackerStrong, UnitType.AttackerStrong, UnitType.AttackerStrong, UnitType.AttackerRanged,
        UnitType.AttackerRanged, UnitType.AttackerRanged, UnitType.Defender };
    private readonly UnitType[] UNITS_TERRITORY = { UnitType.AttackerFast, UnitType.AttackerFast, UnitType.AttackerFast,
        UnitType.AttackerFast, UnitType.AttackerFast, UnitType.Defender };
    private readonly UnitType[] UNITS_SEARCHANDDESTROY = { UnitType.AttackerFast, UnitType.AttackerFast,
        UnitType.AttackerStrong, UnitType.AttackerStrong, UnitType.Detector, UnitType.Detector,
        UnitType.AttackerRanged, UnitType.AttackerRanged, UnitType.AttackerRanged, UnitType.AttackerRanged};
    private readonly UnitType[] UNITS_DECEPTION = { UnitType.AttackerFast, UnitType.AttackerFast, UnitType.AttackerFast,
        UnitType.Detector, UnitType.Cloaker, UnitType.AttackerRanged};
    private readonly UnitType[] UNITS_WALL = { UnitType.Defender, UnitType.Defender, UnitType.Defender, UnitType.Defender,
        UnitType.Defender, UnitType.Defender, UnitType.Defender, UnitType.AttackerRanged, UnitType.AttackerRanged,
        UnitType.AttackerRanged};
    /// <summary>
    /// Returned for a plan or focus with no list; with it, run switches nothing.
    /// </summary>
    private readonly UnitType[] UNITS_NO_PLAN = { };
    /// <summary>
    /// Counter lists, used instead of the plan lists whenever the blackboard holds an opponent unit
    /// focus.
    /// </summary>
    private readonly UnitType[] UNITS_AGAINST_FAST = {UnitType.AttackerFast,
        UnitType.AttackerFast, UnitType.AttackerFast, UnitType.AttackerFast,
        UnitType.Cloaker };
    private readonly UnitType[] UNITS_AGAINST_STRONG = {UnitType.Commander,
        UnitType.AttackerRanged, UnitType.AttackerRanged, UnitType.AttackerRanged,
        UnitType.Defender, UnitType.Defender, UnitType.Defender};
    private readonly UnitType[] UNITS_AGAINST_RANGED = {UnitType.AttackerFast,
        UnitType.AttackerFast, UnitType.AttackerFast, UnitType.AttackerFast,
        UnitType.AttackerFast, UnitType.Cloaker};
    private readonly UnitType[] UNITS_AGAINST_DEFENDER = {UnitType.Commander,
        UnitType.AttackerRanged, UnitType.AttackerRanged, UnitType.AttackerRanged,
        UnitType.AttackerRanged, UnitType.AttackerStrong, UnitType.AttackerStrong};

    public ProductionExpert(Blackboard blackboard)
        : base(blackboard) {
    }

    /// <summary>
    /// Run the expert.
    /// </summary>
    public override void run() {
        if ((blackboard.read(Blackboard.Field.Me) as Player).production != null) {	//wait until the (async) initialization is done
            // A non-negative switch position means the previous switch has not finished, so no
            // second one is requested.
            if (isSwitching()) {
                return;
            }
            List<UnitType> unitsOwned = getCurrentTypes();
            UnitType[] unitsNeeded = getTypesNeeded();

            // Matching consumes one owned unit per needed entry. Example: with the rush list and a
            // queue holding two fast attackers, the first two entries are consumed and the third
            // triggers a switch. The break limits each run to one switch, and types that are not
            // available are skipped in favour of the next missing one.
            foreach (UnitType unitTypeNeeded in unitsNeeded) {
                if (unitsOwned.Contains(unitTypeNeeded)) { //we have a unit of this type: it will stay in our queue
                    unitsOwned.Remove(unitTypeNeeded);
                }
                else if (myProduction().isUnitTypeAvailable(unitTypeNeeded)) //the needed unit is not in the queue
                {
                    this.switchToType(unitTypeNeeded);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns false when the player or its production is missing, so callers treat that as no
    /// switch in progress.
    /// </summary>
    private bool isSwitching() {
        Player me = blackboard.read(Blackboard.Field.Me) as Player;
        if (me == null || me.production == null) {
            return false;
        }
        return (me.production.getSwitchPosition() >= 0);
    }

    private List<UnitType> getCurrentTypes() {
        List<UnitType> types = new List<UnitType>();
        foreach (IUnit unit in this.myProduction().units) {
            types.Add(unit.unitType());
        }
        return types;
    }

    /// <summary>
    /// The opponent focus takes precedence, and the plan is read only when no focus is stored.
    /// </summary>
    private UnitType[] getTypesNeeded() {
        if (blackboard.read(Blackboard.Field.OpponentUnitFocus) != null) {
            return getCounterTypesNeeded();
        }
        AI.Plan plan = (AI.Plan)blackboard.read(Blackboard.Field.CurrentPlan);
        switch (plan) {

            case AI.Plan.Rush:
                return UNITS_RUSH;

            case AI.Plan.Steamroller:
                return UNITS_STEAMROLLER;

            case AI.Plan.Territory:
                return UNITS_TERRITORY;

            case AI.Plan.SearchAndDestroy:
                return UNITS_SEARCHANDDESTROY;

            case AI.Plan.Deception:
                return UNITS_DECEPTION;

            case AI.Plan.Wall:
                return UNITS_WALL;
        }
        return UNITS_NO_PLAN;
    }

    /// <summary>
    /// Only fast, ranged, strong and defender focuses have counters; any other focused type yields
    /// the empty list.
    /// </summary>
    private UnitType[] getCounterTypesNeeded() {
        UnitType type = (UnitType)blackboard.read(Blackboard.Field.OpponentUnitFocus);
        switch (type) {
            case UnitType.AttackerFast:
                return UNITS_AGAINST_FAST;
            case UnitType.AttackerRanged:
                return UNITS_AGAINST_RANGED;
            case UnitType.AttackerStrong:
                return UNITS_AGAINST_STRONG;
            case UnitType.Defender:
                return UNITS_AGAINST_DEFENDER;
        }
        return UNITS_NO_PLAN;
    }

    private void switchToType(UnitType type) {
        Player me = blackboard.read(Blackboard.Field.Me) as Player;
        IUnit unit = new VirtualUnit(type, me);
        int pos = 0;

        // Fast attackers take the first replaceable slot, defenders and commanders the last, and
        // other types a random replaceable slot.
        if (type == UnitType.AttackerFast) {
            pos = getFirstAvailablePosition();
        }
        else if (type == UnitType.Defender || type == UnitType.Commander) {
            pos = getLastAvailablePosition();
        }
        else {
            pos = getAvailablePosition();
        }

        myProduction().switchUnit(unit, pos);
        Debug.Log("Switch to " + type + " at " + pos);
    }

    /**
     * Return right available position among the 10 available slots.
     */
    private int getAvailablePosition() {
        // A random slot is tried first so that switches spread over the queue; if its unit is
        // still wanted, the search falls back to the front.
        int position = rand.Next(0, 9);
        if (!isUnitNeeded(position)) { //No need to switch this one
            return position;
        }
        // find first available position
        return getFirstAvailablePosition();
    }

    private int getFirstAvailablePosition() {
        // Scans the ten slots from the front; when every slot holds a wanted type, slot 0 is
        // overwritten anyway.
        for (int i = 0; i < 10; i++) {
            if (!isUnitNeeded(i)) { //No need to switch this one
                return i;
            }
        }
        return 0; //Everything is needed, just put it to first position
    }

    private int getLastAvailablePosition() {
        // Mirrors the front scan; when every slot is wanted, slot 9 is used.
        for (int i = 9; i >= 0; i--) {
            if (!isUnitNeeded(i)) { //No need to switch this one
                return i;
            }
        }
        return 9; //Everything is needed, just put it to last position
    }

    private bool isUnitNeeded(int positionInQueue) {
        // Indexes units directly, so the queue must hold at least ten entries. A slot counts as
        // needed when its type appears anywhere in the wish list, however many units of that type
        // are already queued.
        UnitType type = myProduction().units[positionInQueue].unitType();
        return (Array.IndexOf(getTypesNeeded(), type) >= 0);
    }

    /// <summary>
    /// Reads the player from the blackboard on each call, so it reflects the current entry.
    /// </summary>
    private Production myProduction() {
        Player me = blackboard.read(Blackboard.Field.Me) as Player;
        return me.production;
    }

}
