/*
 * Tests for map queries, paths and regions on the example map. From the expected results, a wall
 * stands near x = 10 from the bottom up to about y = 12. The map queries are checked for lines,
 * wide lines, passability and dangerous areas. The pathfinder is checked for the waypoint objects
 * it creates and for the graph it must leave unchanged. Regions are checked for their fanned
 * meshes and for capture by units standing alone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Map;
using Xunit;
using Object = UnityEngine.Object;

public class MapTests {

    private static Vector3 v(float x, float y) {
        return Scene.v(x, y);
    }

    [Fact]
    public void mapQueriesSeeTheWallUnitsAndDangerousAreas() {
        Scene.clear();
        Scenes.map();
        // A unit's box, on the layer "Units".
        GameObject unit = new GameObject("Unit") { tag = "Unit", layer = 8 };
        unit.transform.position = v(20, 5);
        unit.AddComponent<BoxCollider>();

        Assert.False(MapInspector.hasDirectLine(v(5, 5), v(15, 5)));
        Assert.True(MapInspector.hasDirectLine(v(5, 15), v(15, 15)));
        // The unit at (20, 5) blocks this line unless the third argument is true, which ignores
        // units.
        Assert.False(MapInspector.hasDirectLine(v(15, 5), v(25, 5)));
        Assert.True(MapInspector.hasDirectLine(v(15, 5), v(25, 5), true));
        // Just above the wall's end the line is clear, but not 0.3 to its side.
        Assert.True(MapInspector.hasDirectLine(v(5, 12.2f), v(15, 12.2f)));
        // A wide line needs clearance to either side, so 12.2 fails where 12.5 passes.
        Assert.False(MapInspector.hasWideDirectLine(v(5, 12.2f), v(15, 12.2f)));
        Assert.True(MapInspector.hasWideDirectLine(v(5, 12.5f), v(15, 12.5f)));
        Assert.False(MapInspector.isMapPassable(v(10.2f, 12.3f)));
        // A unit's own spot stays passable, since only map geometry counts here.
        Assert.True(MapInspector.isMapPassable(v(20, 5)));

        List<Area> onTheLine = new List<Area> { new Area(v(5, 1)) };
        // An area centred 1 off the segment blocks both the line and the path. One centred 6 off
        // leaves a path.
        Assert.False(MapInspector.hasDirectLine(v(0, 0), v(10, 0), onTheLine));
        Assert.False(MapInspector.hasPath(v(0, 0), v(10, 0), onTheLine));
        Assert.True(MapInspector.hasPath(v(0, 0), v(10, 0), new List<Area> { new Area(v(5, 6)) }));
    }

    [Fact]
    public void pathsGoStraightWhenClearAndAroundTheWallOtherwise() {
        Scene.clear();
        Scenes.map();
        // With a clear line, the path is a single waypoint at the goal.
        List<GameObject> straight = Pathfinder.getInstance().getPath(v(5, 15), v(15, 15));
        Assert.True(Assert.Single(straight).transform.position == v(15, 15));

        int edges = PathfinderGraph.getInstance().getVertices().Sum(vertex => vertex.edges.Count);
        int objects = Object.FindObjectsOfType<Transform>().Length;
        List<GameObject> around = Pathfinder.getInstance().getPath(v(5, 5), v(15, 5));
        // Each waypoint is a new GameObject, so the Transform count grows by exactly the path
        // length. Every leg between waypoints must then be a direct line.
        Assert.Equal(objects + around.Count, Object.FindObjectsOfType<Transform>().Length);
        Assert.True(around.Last().transform.position == v(15, 5));
        Vector3 from = v(5, 5);
        foreach (GameObject waypoint in around) {
            Assert.True(MapInspector.hasDirectLine(from, waypoint.transform.position));
            from = waypoint.transform.position;
        }
        // The path search leaves the graph with the same number of edges as before.
        Assert.Equal(edges, PathfinderGraph.getInstance().getVertices().Sum(vertex => vertex.edges.Count));
    }

    [Fact]
    public void theBuilderFansEachRegionAndUnitsAloneCaptureIt() {
        Player[] players = Scene.map();
        Polygon[] regions = Object.FindObjectsOfType<Polygon>();
        Mesh mesh = regions[0].GetComponent<MeshFilter>().mesh;
        // The first region is a square of side 10 centred on its object. Its two triangles fan out
        // from vertex 0.
        Assert.Equal(new[] { v(-5, -5), v(-5, 5), v(5, 5), v(5, -5) }, mesh.vertices);
        Assert.Equal(new[] { 0, 2, 1, 0, 3, 2 }, mesh.triangles);

        // Region 2 has magnitude 0.8, so 5.4 s to capture; region 1 is contested.
        Scene.unit(players[0], UnitType.Detector, 25, 5);
        Scene.unit(players[0], UnitType.Detector, 15, 5);
        Scene.unit(players[1], UnitType.Detector, 15, 6);
        Scene.run(5.3f);
        // At 5.3 s the 5.4 s capture is unfinished and the region stays grey (red equals green).
        // By 5.5 s it is red's and tinted toward red.
        Assert.Null(regions[2].getControllingPlayer());
        Color grey = regions[2].GetComponent<Renderer>().material.color;
        Assert.Equal(grey.r, grey.g);
        Scene.run(0.2f);
        Assert.Same(players[0], regions[2].getControllingPlayer());
        Color tint = regions[2].GetComponent<Renderer>().material.color;
        Assert.True(tint.r > tint.g);
        Scene.run(10);
        // With units of both players in it, region 1 stays uncontrolled after 10 more seconds.
        Assert.Null(regions[1].getControllingPlayer());
    }
}
