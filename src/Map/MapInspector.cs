/*
 * Static geometry and physics queries on the 2D map in the z=0 plane. They answer whether a
 * straight segment is free of colliders, whether a segment passes near dangerous areas, and
 * whether a point and its four diagonal neighbours are free of obstacles other than units. The
 * layer mask used to skip units is built once and cached.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Map {

public abstract class MapInspector {

    private const float AREA_RADIUS = 5f;

    private static int layerMaskIgnoreUnits = 0;

    public static bool hasDirectLine(Vector3 from, Vector3 to) {
        return hasDirectLine(from, to, false);
    }

    public static bool hasDirectLine(Vector3 from, Vector3 to, bool ignoreEnemies) {
        // Both ends are flattened to z=0, so the ray runs in the map plane whatever z the caller
        // passes.
        from = new Vector3(from.x, from.y, 0);
        to = new Vector3(to.x, to.y, 0);

        Vector3 dir = to - from;
        bool hit;
        if(ignoreEnemies) {
            hit = Physics.Raycast(from, dir, dir.magnitude, ignoreUnits());
        } else {
            hit = Physics.Raycast(from, dir, dir.magnitude);
        }
        return !hit;
    }

    public static bool hasDirectLine(Vector3 from, Vector3 to, List<Area> dangerousAreas) {
        foreach (Area area in dangerousAreas) {
            // DistanceToLine measures to the infinite line through both points, so an area beyond
            // either end that is near the line's extension also counts.
            if (DistanceToLine(to, from, area.Position) <= AREA_RADIUS) {
                return false;
            }
        }
        return true;
    }

    public static bool hasWideDirectLine(Vector3 from, Vector3 to) {
        Vector3 perpendicular = to - from;
        // A 90 degree turn around z gives the in-plane perpendicular. Two parallel rays offset 0.3
        // each way are then tested, so a gap narrower than about 0.6 units fails.
        perpendicular = Quaternion.Euler(0, 0, 90) * perpendicular;
        perpendicular = perpendicular.normalized * 0.3f;
        return hasDirectLine(from + perpendicular, to + perpendicular) && hasDirectLine(from - perpendicular, to - perpendicular);
    }

    public static bool hasPath(Vector3 from, Vector3 to, List<Area> dangerousAreas) {
        foreach(Area area in dangerousAreas) {
            if (DistanceToLine(to, from, area.Position) <= AREA_RADIUS) {
                return false;
            }
        }
        return true;
    }

    public static float DistanceToLine(Vector3 lineTo, Vector3 lineFrom, Vector3 point) {
        // The cross product's length is the parallelogram area, and dividing by the base gives the
        // perpendicular distance. For lineFrom (0,0), lineTo (2,0) and point (1,3) this is 6 / 2 =
        // 3.
        return Vector3.Cross(lineTo - lineFrom, point - lineFrom).magnitude / (lineTo - lineFrom).magnitude;
    }

    public static bool isMapPassable(Vector3 position) {
        if( isBlocked(position, 0,0) ) {
            return false;
        }
        if( isBlocked(position, 0.5f, 0.5f)) {
            return false;
        }
        if (isBlocked(position, -0.5f, 0.5f)) {
            return false;
        }
        if(isBlocked(position, 0.5f, -0.5f)) {
            return false;
        }
        if(isBlocked(position, -0.5f, -0.5f)) {
            return false;
        }
        return true;
    }

    private static bool isBlocked(Vector3 pos, float offsetX, float offsetY) {
        Vector3 position = new Vector3(pos.x + offsetX, pos.y + offsetY, 0);
        // The ray starts at z=1 and travels 1 unit toward -z, ending at the map plane. A collider
        // tagged Unit does not count as blocking.
        position.z = 1;
        Vector3 direction = new Vector3(0, 0, -1);
        RaycastHit hit = new RaycastHit();
        Physics.Raycast(position, direction, out hit, 1);
        if (hit.collider == null || hit.collider.CompareTag("Unit")) {
            return false;
        }
        return true;
    }

    private static int ignoreUnits() {
        if (layerMaskIgnoreUnits == 0) {
            int unitMask = LayerMask.GetMask("Units");
            int ignoreRaycastMask = LayerMask.GetMask("Ignore Raycast");
            // Adding the two single-layer masks equals OR-ing them when they differ, and the
            // complement selects every other layer.
            int layerMask = unitMask + ignoreRaycastMask;
            layerMaskIgnoreUnits = ~layerMask;
        }
        return layerMaskIgnoreUnits;
    }
}
}
