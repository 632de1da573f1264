using UnityEngine;
using System;
using System.Collections.Generic;

namespace Map {

/// <summary>
/// Placed at a corner of one or more regions. Neighbouring regions share their corners.
/// </summary>
public class PolygonCorner : MonoBehaviour {
    public int[] polygonIds;
}

/// <summary>
/// Builds the map when the level scene wakes, before any Polygon.Start reads its mesh: each
/// region's mesh from its corners, and the pathfinder's graph.
/// </summary>
public class PolygonBuilder : MonoBehaviour {

    internal void Awake() {
        PathfinderGraph.clear();
        foreach (Polygon polygon in FindObjectsOfType<Polygon>()) {
            polygon.build(polygon.id);
            PathfinderGraph.getInstance().addVertex(polygon, getPolygonCorners(polygon.id));
        }
    }

    internal static PolygonCorner[] getPolygonCorners(int polygonId) {
        List<PolygonCorner> corners = new List<PolygonCorner>();
        foreach (PolygonCorner corner in FindObjectsOfType<PolygonCorner>()) {
            if (Array.IndexOf(corner.polygonIds, polygonId) >= 0) {
                corners.Add(corner);
            }
        }
        return corners.ToArray();
    }
}
}
