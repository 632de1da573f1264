using UnityEngine;
using System.Collections.Generic;

namespace Map {

/// <summary>
/// A point of the pathfinder's graph: a region's middle, or a path's end while it is searched.
/// The last three fields are the A* search's own.
/// </summary>
internal class Vertex {

    internal Vector3 position;
    internal List<Edge> edges = new List<Edge>();
    internal Vertex previousVertex;
    internal float distanceFromStart;
    internal float distanceToGoal;

    internal Vertex(Vector3 position) {
        this.position = position;
    }
}

/// <summary>
/// Joins two vertices: a new edge adds itself to both.
/// </summary>
internal class Edge {

    private Vertex a;
    private Vertex b;
    internal float distance;

    internal Edge(Vertex a, Vertex b) {
        this.a = a;
        this.b = b;
        distance = (a.position - b.position).magnitude;
        a.edges.Add(this);
        b.edges.Add(this);
    }

    internal Vertex neighborOf(Vertex vertex) {
        return vertex == a ? b : a;
    }
}
}
