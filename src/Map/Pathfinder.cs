/*
 * Finds a route between two map points as a list of newly created waypoint GameObjects. If a
 * straight line is clear of everything except units, the route is only the destination. Otherwise
 * both points join the shared PathfinderGraph as temporary vertices, A* runs over the graph, and
 * the temporary edges are removed again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Map {
    
public class Pathfinder {

    private static Pathfinder instance;

    public static Pathfinder getInstance() {
        if (instance == null) {
            instance = new Pathfinder();
        }
        return instance;
    }

    public List<GameObject> getPath(Vector3 from, Vector3 to) {
        List<GameObject> points = new List<GameObject>();
        if (MapInspector.hasDirectLine(from, to, true)) {
            points.Add(toGameObject(to));
        } else {
            Vertex startVertex = PathfinderGraph.getInstance().addTempVertex(from);
            Vertex toVertex = PathfinderGraph.getInstance().addTempVertex(to);
            points = aStar(startVertex, toVertex);
            PathfinderGraph.getInstance().clearTempData();
            
			// The first waypoint is the temporary start vertex. It is destroyed and dropped when a
			// wide clear line reaches the second waypoint, so the unit heads there directly.
			if (points.Count > 1 && MapInspector.hasWideDirectLine(from, points[1].transform.position)) {
                Object.Destroy(points[0]);
                points.RemoveAt(0);
            }
        }
        return points;
    }

    private GameObject toGameObject(Vector3 pos) { 
        return new GameObject {name = "PathFinderObj", transform = {position = pos} }; 
    }

    private List<GameObject> aStar(Vertex from, Vertex to) {
        List<Vertex> closed = new List<Vertex>();
        List<Vertex> open = new List<Vertex>();
        open.Add(from);

        while (open.Count > 0) {
            Vertex bestVertex = getBestVertex(open);
            if (bestVertex == to) {
                return reconstructPath(to);
            }

            open.Remove(bestVertex);
            closed.Add(bestVertex);
            foreach (Edge e in bestVertex.edges) {
                Vertex neighbor = e.neighborOf(bestVertex);
                if (closed.Contains(neighbor)) {
                    continue;
                }
                float ds = bestVertex.distanceFromStart + e.distance;
                // An already open neighbour is updated only for a strictly shorter route. A
                // neighbour that is not yet open is always overwritten, so scores left on vertices
                // by an earlier search do not matter.
                if (open.Contains(neighbor) && ds >= neighbor.distanceFromStart) {
                    continue;
                }
                neighbor.previousVertex = bestVertex;
                neighbor.distanceFromStart = ds;
                // distanceToGoal holds the total score, the distance so far plus the straight-line
                // estimate, and this is the value getBestVertex minimises.
                neighbor.distanceToGoal = neighbor.distanceFromStart + estimate(neighbor, to);
                if (!open.Contains(neighbor)) {
                    open.Add(neighbor);
                }
            }
        }
        // found no valid path
        List<GameObject> gameObjects = new List<GameObject>();
        // When the open list empties before the target is reached, the route falls back to the
        // destination alone.
        gameObjects.Add(toGameObject(to.position));
        return gameObjects;
    }

    private Vertex getBestVertex(List<Vertex> open) {
        Vertex bestVertex = open[0];
        for (int i = 1; i < open.Count; i++) {
            if (open[i].distanceToGoal < bestVertex.distanceToGoal) {
                bestVertex = open[i];
            }
        }
        return bestVertex;
    }

    private List<GameObject> reconstructPath(Vertex to) {
        List<GameObject> list;
        // Recursion walks previousVertex back to the start, where it is null, and appends on the
        // way out, so the list runs from start to goal.
        if (to.previousVertex == null) {
            list = new List<GameObject>();
        } else {
            list = reconstructPath(to.previousVertex);
        }
        list.Add(toGameObject(to.position));
        return list;
    }

    private float estimate(Vertex a, Vertex b) {
        return (a.position - b.position).magnitude;
    }
}
}
