using UnityEngine;
using System;
using Game;

/// <summary>
/// A player's queue of ten units. Every production time the first slot without a live unit gets
/// a new one at the player's base, in place of a dead one, and a slot can be switched to another
/// type, which takes a while.
/// </summary>
public class Production : MonoBehaviour {

    private const int QUEUE_SIZE = 10;

    public UnitType[] startingUnits;
    public UnitType[] availableUnits;
    public float productionTime = 2f;
    public float switchTime = 3f;

    public IUnit[] units;
    private Player player;
    private float timeToNextUnit;
    private IUnit switchingUnit;
    private int switchPosition = -1;
    private float timeToSwitch;

    void Start() {
        player = GetComponent<Player>();
        units = new IUnit[QUEUE_SIZE];
        for (int i = 0; i < QUEUE_SIZE; i++) {
            units[i] = new VirtualUnit(startingUnits[i], player);
        }
        timeToNextUnit = productionTime;
        player.production = this;
    }

    public bool isUnitTypeAvailable(UnitType type) {
        return Array.IndexOf(availableUnits, type) >= 0;
    }

    public void switchUnit(IUnit unit, int position) {
        switchingUnit = unit;
        switchPosition = position;
        timeToSwitch = switchTime;
    }

    /// <summary>
    /// The slot being switched, -1 when no switch is pending.
    /// </summary>
    public int getSwitchPosition() {
        return switchPosition;
    }

    void Update() {
        if (switchPosition >= 0) {
            timeToSwitch -= GameTime.deltaTime;
            if (timeToSwitch <= 0) {
                finishSwitch();
            }
        }
        timeToNextUnit -= GameTime.deltaTime;
        if (timeToNextUnit <= 0) {
            timeToNextUnit = productionTime;
            produce();
        }
    }

    private void finishSwitch() {
        MobileUnit old = units[switchPosition] as MobileUnit;
        if (old != null && old.gameObject.activeSelf) {
            Destroy(old.gameObject);
        }
        units[switchPosition] = switchingUnit;
        switchPosition = -1;
        EventDispatcher.dispatch(Events.UnitSwitched);
    }

    private void produce() {
        for (int i = 0; i < QUEUE_SIZE; i++) {
            MobileUnit built = units[i] as MobileUnit;
            if (built == null || !built.gameObject.activeSelf) {
                if (built != null) {
                    Destroy(built.gameObject);
                }
                string type = units[i].unitType().ToString();
                GameObject unitObject = new GameObject(type);
                unitObject.transform.position = player.getBaseNode().transform.position;
                MobileUnit unit = unitObject.AddComponent(Type.GetType(type)) as MobileUnit;
                unit.player = player;
                units[i] = unit;
                EventDispatcher.dispatch(Events.UnitProduced);
                return;
            }
        }
    }
}
