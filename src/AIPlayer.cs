/*
 * Each AIPlayer keeps its own Blackboard. Start seeds it with both players, the enemy base, the
 * regions, the plan, every region's centre as unexplored and an empty enemy list. It then adds a
 * ProductionExpert, a DeceptionStrategyExpert only under the Deception plan, and a SteeringExpert
 * last. Each Update refreshes the enemy records and unexplored areas first, then runs the experts
 * in that order, so all of them read the same frame's picture.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The AI of the player beside it: each frame it refreshes its blackboard from what its units see,
/// then runs its experts.
/// </summary>
public class AIPlayer : MonoBehaviour {

    public AI.Plan plan;
    public float actionsPerSecond = 4;

    internal Blackboard blackboard = new Blackboard();
    private List<AbstractExpert> experts = new List<AbstractExpert>();
    /// <summary>
    /// Keyed by the opponent's unit, so one record follows that unit from frame to frame until it
    /// is forgotten.
    /// </summary>
    private Dictionary<MobileUnit, EnemyUnit> enemyUnits = new Dictionary<MobileUnit, EnemyUnit>();

    void Start() {
        Player me = GetComponent<Player>();
        // First throws when the scene holds no other Player.
        Player opponent = FindObjectsOfType<Player>().First(player => player != me);
        Map.Polygon[] polygons = FindObjectsOfType<Map.Polygon>();
        blackboard.write(Blackboard.Field.Me, me);
        blackboard.write(Blackboard.Field.Opponent, opponent);
        blackboard.write(Blackboard.Field.EnemyBase, opponent.getBaseNode());
        blackboard.write(Blackboard.Field.Polygons, polygons);
        blackboard.write(Blackboard.Field.CurrentPlan, plan);
        blackboard.write(Blackboard.Field.UnexploredAreas, polygons.Select(polygon => new Area(polygon.transform.position)).ToList());
        blackboard.write(Blackboard.Field.EnemyUnits, new EnemyUnit[0]);
        experts.Add(new ProductionExpert(blackboard));
        if (plan == AI.Plan.Deception) {
            experts.Add(new DeceptionStrategyExpert(blackboard));
        }
        experts.Add(new SteeringExpert(blackboard, actionsPerSecond));
    }

    void Update() {
        refresh();
        foreach (AbstractExpert expert in experts) {
            expert.run();
        }
    }

    /// <summary>
    /// An opponent unit within the level's area radius of one of this AI's units is seen; a record
    /// not seen for the time to remember is dropped. Areas near this AI's units are explored.
    /// </summary>
    private void refresh() {
        Player me = blackboard.read(Blackboard.Field.Me) as Player;
        MobileUnit[] units = FindObjectsOfType<MobileUnit>();
        MobileUnit[] mine = units.Where(unit => unit.getPlayer() == me).ToArray();
        // Every record is marked unseen first, so only units re-seen below report visible() this
        // frame, while the others keep their last position and lastSeen.
        foreach (EnemyUnit record in enemyUnits.Values) {
            record.refresh(null);
        }
        foreach (MobileUnit unit in units.Where(unit => unit.getPlayer() != me && isNear(mine, unit.transform.position))) {
            if (!enemyUnits.ContainsKey(unit)) {
                enemyUnits[unit] = new EnemyUnit();
            }
            enemyUnits[unit].refresh(unit);
        }
        // The keys are copied to an array because entries are removed inside the loop. A unit last
        // seen at 10 s is dropped once elapsed time exceeds 10 s plus the time to remember.
        foreach (MobileUnit unit in enemyUnits.Keys.ToArray()) {
            if (GameTime.timeElapsed - enemyUnits[unit].lastSeen > AIandUnitManager.TimeToRememberEnemyUnit) {
                enemyUnits.Remove(unit);
            }
        }
        EnemyUnit[] records = enemyUnits.Values.ToArray();
        blackboard.write(Blackboard.Field.EnemyUnits, records);
        object focus = null;
        // A type becomes the focus only with a strict majority of the records whose type is known.
        // With 5 known, 3 of one type give 6 > 5; with 4 known, 2 give 4, not more, so focus stays
        // null.
        EnemyUnit[] known = records.Where(record => record.isTypeKnown).ToArray();
        foreach (var group in known.GroupBy(record => record.type)) {
            if (group.Count() * 2 > known.Length) {
                focus = group.Key;
            }
        }
        blackboard.write(Blackboard.Field.OpponentUnitFocus, focus);
        (blackboard.read(Blackboard.Field.UnexploredAreas) as List<Area>).RemoveAll(area => isNear(mine, area.Position));
    }

    private bool isNear(MobileUnit[] units, Vector3 position) {
        // With none of its own units, nothing counts as near, so nothing is seen or explored.
        return units.Any(unit => Vector3.Distance(unit.transform.position, position) <= AIandUnitManager.LevelAreaRadius);
    }
}
