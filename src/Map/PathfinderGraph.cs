/*
 * A singleton graph of polygon-centre vertices joined by edges, searched by Pathfinder. addVertex
 * links a polygon's vertex to nearby vertices reachable by a wide clear line. addTempVertex does
 * the same for a search endpoint, and clearTempData later detaches those temporary vertices from
 * their neighbours. clear drops the singleton, so the next getInstance starts an empty graph.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Map {

internal class PathfinderGraph {

    private static PathfinderGraph instance;

    private IList<Vertex> vertices;
    private IList<Vertex> tempVertices;
    private IDictionary<int, Vertex> idToVertex;

    private PathfinderGraph() {
        vertices = new List<Vertex>();
        tempVertices = new List<Vertex>();
        idToVertex = new Dictionary<int, Vertex>();
    }

    internal static PathfinderGraph getInstance() {
        if (instance == null) {
            instance = new PathfinderGraph();
        }
        return instance;
    }

    internal static void clear() {
        instance = null;
    }

    internal void addVertex(Polygon polygon, PolygonCorner[] corners) {
        Vertex vertex = new Vertex(polygon.transform.position);
        vertices.Add(vertex);
        // The id must be mapped before getAdjacentVertices, which looks the vertex up by polygon
        // id. A repeated id makes Dictionary.Add throw.
        idToVertex.Add(polygon.id, vertex);    
        HashSet<Vertex> adjacentVertices = getAdjacentVertices(polygon, corners);
        foreach (Vertex v in adjacentVertices) {
            new Edge(vertex, v);
        }
    }

    internal Vertex addTempVertex(Vector3 position) {
        Vertex vertex = new Vertex(position);
        tempVertices.Add(vertex);
        HashSet<Vertex> adjacentVertices = getAdjacentVertices(vertex, 3);
        if (adjacentVertices.Count == 0) {
            // A temporary vertex with no neighbour found in range still gets one edge, to the
            // nearest graph vertex by distance, whatever lies between them.
            adjacentVertices.Add(getClosestVertex(vertex));
        }
        foreach (Vertex v in adjacentVertices) {
            new Edge(vertex, v);
        }
        return vertex;
    }

    internal void clearTempData() {
        for (int i = 0; i < tempVertices.Count; i++) {
            Vertex tempVertex = tempVertices[i];
            for (int j = 0; j < tempVertex.edges.Count; j++) {
                Vertex adjacentVertex = tempVertex.edges[j].neighborOf(tempVertex);
                // Only the neighbours' edge lists are edited. The temporary vertices keep their
                // own edges and are simply dropped with the list.
                adjacentVertex.edges.Remove(tempVertex.edges[j]);
            }
        }
        tempVertices.Clear();
    }

    internal IList<Vertex> getVertices() {
        return vertices;
    }

    private HashSet<Vertex> getAdjacentVertices(Polygon polygon, PolygonCorner[] corners) {
		return getAdjacentVertices(idToVertex[polygon.id], 4);
    }

    private HashSet<Vertex> getAdjacentVertices(Vertex vertex, int maxDist) {
        HashSet<Vertex> adjacent = new HashSet<Vertex>();
        foreach (Vertex v in vertices) {
            if (areClose(vertex.position, v.position, maxDist) && MapInspector.hasWideDirectLine(vertex.position, v.position)) {
                adjacent.Add(v);
            }
        }
        // The box grows by 2 per call until 4 or more vertices qualify or maxDist passes 20. From
        // 4 it tries 4, 6, up to 22, and from 3 it tries 3, 5, up to 21.
        if (adjacent.Count >= 4 || maxDist > 20) {
            return adjacent;
        }
        return getAdjacentVertices(vertex, maxDist+2);
    }

    private Vertex getClosestVertex(Vertex vertex) {
        // A vertex 9999 or more units away is never chosen, and an empty graph gives null.
        double shortestDist = 9999;
        double dist;
        Vertex closest = null;
        foreach (Vertex v in vertices) {
            dist = (vertex.position - v.position).magnitude;
            if (dist < shortestDist) {
                shortestDist = dist;
                closest = v;
            }
        }
        return closest;
    }

    private bool areClose(Vector3 v1, Vector3 v2, int maxDist) {
        // Both axis gaps must be below maxDist, so the test area is a square and not a circle.
        return Mathf.Abs(v1.x - v2.x) < maxDist && Mathf.Abs(v1.y - v2.y) < maxDist;
    }
}
}
