/*
 * A map region drawn as a fan-triangulated mesh between its corner objects and tinted by whoever
 * controls it. build reads the corners from PolygonBuilder, recentres the object if needed,
 * creates the mesh and clamps magnitude to 0..1. Start creates a PolygonCapture from the mesh
 * corners, and Update advances it each frame before mixing the controller's colour into the tint.
 * In debug mode each polygon also labels its share of the summed squared magnitudes.
 */
using UnityEngine;
using System;
using Game;

namespace Map {
    public class Polygon : MonoBehaviour {

        private const float MIN_BRIGHTNESS = 0.7f;
        private const float MAX_BRIGHTNESS = 0.9f;
        private const float Z_POSITION = -0.9f;
        private const float MAX_DIST_FROM_CENTER = 2;

        public int id;
        public float magnitude;
        private PolygonCapture capture;
        private Color color;

        private static float debugTotalMagnitude;

        public Player getControllingPlayer() {
            if (capture == null) {
                return null;
            }
            return capture.getController();
        }

        public MobileUnit getDefendingUnit() {
            if (capture == null) {
                return null;
            }
            return capture.getDefendingUnit();
        }

        internal void Awake() {
            transform.GetChild(0).GetComponent<Renderer>().enabled = false;
            // Each polygon's Awake zeroes this shared total and each Start adds its own square, so
            // the total is complete only after every polygon has started.
            debugTotalMagnitude = 0;
        }

        internal void Start() {
            capture = new PolygonCapture(magnitude, cornerPositions());
            debugTotalMagnitude += (magnitude * magnitude);
            if (!MapInspector.isMapPassable(transform.position)) {
                Debug.LogWarning("Polygon " + id + " is too close to a wall");
            }
        }

        internal void OnGUI() {
            if (CheatMode.isDebugging()) {
                float polygonMagnitude = magnitude * magnitude;
                // Polygons with under 1% of the total get no label. For example, magnitudes 0.5
                // and 1 square to 0.25 and 1, the total is 1.25, and the labels read 20% and 80%.
                if (polygonMagnitude >= debugTotalMagnitude/100) {
                    int percent = (int) (100*polygonMagnitude/debugTotalMagnitude);
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
                    Rect rect = new Rect(screenPos.x - 10, Screen.height - screenPos.y - 10, 20, 20);
                    GUI.Label(rect, percent + "%");
                }                
            }
        }

        internal void build(int polygonId) {
            PolygonCorner[] corners = PolygonBuilder.getPolygonCorners(polygonId);
            setPosition(corners);
            Mesh mesh = new Mesh();
            MeshFilter filter = GetComponent<MeshFilter>();
            filter.mesh = mesh;
            // Vertices are offsets from the possibly moved position, so setPosition has to run
            // before this.
            mesh.vertices = createVertices(corners);
            Vector2[] uv = new Vector2[mesh.vertices.Length];
            for (int i = 0; i < uv.Length; i++) {
                uv[i] = new Vector2(0, 0);
            }
            mesh.uv = uv;
            mesh.triangles = createTriangles(corners.Length);
            mesh.RecalculateNormals();
            // Update relies on magnitude being in 0..1 to keep brightness between 0.7 and 0.9.
            if (magnitude < 0) {
                magnitude = 0;
            } 
            if (magnitude > 1) {
                magnitude = 1;
            }
            color = new Color(MIN_BRIGHTNESS, MIN_BRIGHTNESS, MIN_BRIGHTNESS, 1);
            GetComponent<Renderer>().material.color = color;
        }

        internal void setControllingPlayer(Player player) {
            capture.setController(player);
        }

        private void setPosition(PolygonCorner[] corners) {
            // Every polygon sits at z -0.9. It is moved to the corner average only when more than
            // 2 units away from it; corners (0,0), (4,0), (4,4) and (0,4) average to (2,2).
            transform.position = new Vector3(transform.position.x, transform.position.y, Z_POSITION);
            Vector3 calculatedMiddlePoint = Vector3.zero;
            for (int i = 0; i < corners.Length; i++) {
                calculatedMiddlePoint += (corners[i].transform.position / corners.Length);
            }
            calculatedMiddlePoint.z = Z_POSITION;
            if ((calculatedMiddlePoint - transform.position).magnitude > MAX_DIST_FROM_CENTER) {
                transform.position = calculatedMiddlePoint;
                Debug.LogWarning("Polygon " + id + " is not placed within its corners");
            }
        }

        private Vector3[] createVertices(PolygonCorner[] corners) {
            Vector3[] vertices = new Vector3[corners.Length];
            for (int i = 0; i < corners.Length; i++) {
                vertices[i] = new Vector3(corners[i].transform.position.x - transform.position.x, corners[i].transform.position.y - transform.position.y, 0);
            }
            Vector3 awayFromPolygon = vertices[0];
            // The comparer puts the element equal to vertices[0] first and orders the rest by
            // clockwise angle from the first corner's direction, so the fan in createTriangles
            // follows the outline.
            Array.Sort(vertices, (x, y) => {
                if (x == vertices[0]) {
                    return -1;
                }
                if (y == vertices[0]) {
                    return 1;
                }
                float angle1 = clockwiseAngle(awayFromPolygon, x);
                float angle2 = clockwiseAngle(awayFromPolygon, y);
                if (angle1 < angle2) {
                    return -1;
                }
                return 1;
            });
            return vertices;
        }

        private float clockwiseAngle(Vector3 a, Vector3 b) {
            float angle = Vector3.Angle(a, b);
            Vector3 c = Vector3.Cross(a, b);
            // Vector3.Angle is unsigned, 0 to 180, and the cross product's z sign picks the side.
            // For a=(1,0,0), b=(0,1,0) the cross is (0,0,1), giving 270, while b=(0,-1,0) gives
            // 90.
            if (Vector3.Dot(c, Vector3.forward) > 0) {
                angle = 360 - angle;
            }
            return angle;
        }

        private int[] createTriangles(int polygonCorners) {
            // A fan around vertex 0: n corners give n-2 triangles. For 4 corners the indices are
            // 0,2,1 and 0,3,2.
            int[] triangles = new int[(polygonCorners - 2) * 3];
            for (int i = 0; i < polygonCorners - 2; i++) {
                triangles[i * 3] = 0;
                triangles[i * 3 + 1] = i + 2;
                triangles[i * 3 + 2] = i + 1;
            }
            return triangles;
        }

        private Vector3[] cornerPositions() {
            Mesh mesh = GetComponent<MeshFilter>().mesh;
            Vector3[] positions = new Vector3[mesh.vertices.Length];
            if (mesh.vertices.Length < 3) {
                Debug.LogWarning("Could not find corners of polygon " + id);
            }
            for (int i = 0; i < mesh.vertices.Length; i++) {
                // Mesh vertices are local offsets at z 0, so adding the object's x and y restores
                // world positions in the map plane.
                positions[i] = new Vector3(mesh.vertices[i].x + transform.position.x, mesh.vertices[i].y + transform.position.y, 0);
            }
            return positions;
        }

        internal void Update() {
            if (capture == null) {
                return;
            }
            capture.Update();
            // The target brightness runs from 0.7 at magnitude 0 to 0.9 at magnitude 1.
            float capacity = MIN_BRIGHTNESS + (MAX_BRIGHTNESS - MIN_BRIGHTNESS) * magnitude;

            float colorSum = capacity * 3;
            // The darkness left over, 3 minus three times capacity, is shared among channels in
            // proportion to the controller colour's darkness, so the channel sum stays at three
            // times capacity. At magnitude 0 with pure red (1,0,0), the darkness is (0,1,1),
            // normalised to (0,0.5,0.5), times 0.9 gives (0,0.45,0.45), and the tint is
            // (1,0.55,0.55).
            float colorRest = 3 - colorSum;
            Color controllerColor = capture.getControllerColor();
            float controllerR = 1 - controllerColor.r;
            float controllerG = 1 - controllerColor.g;
            float controllerB = 1 - controllerColor.b;
            float sum = controllerR + controllerG + controllerB;
            controllerR /= sum;
            controllerG /= sum;
            controllerB /= sum;
            controllerR *= colorRest;
            controllerG *= colorRest;
            controllerB *= colorRest;
            color.r = 1 - controllerR;
            color.g = 1 - controllerG;
            color.b = 1 - controllerB;
            GetComponent<Renderer>().material.color = color;
        }
    }
}
