using UnityEngine;

namespace Map {

/// <summary>
/// Who controls a region. A player whose units alone stand inside its outline long enough takes
/// it; the larger the region, the longer that takes.
/// </summary>
internal class PolygonCapture {

    private const float CAPTURE_TIME = 3f;

    private float magnitude;
    private Vector3[] corners;
    private Player controller;
    private Player capturer;
    private float captureTime;

    internal PolygonCapture(float magnitude, Vector3[] corners) {
        this.magnitude = magnitude;
        this.corners = corners;
    }

    internal void Update() {
        Player present = null;
        bool contested = false;
        foreach (MobileUnit unit in Object.FindObjectsOfType<MobileUnit>()) {
            if (isInside(unit.transform.position)) {
                contested |= present != null && present != unit.getPlayer();
                present = unit.getPlayer();
            }
        }
        if (present == null || contested || present == controller) {
            capturer = null;
            captureTime = 0;
            return;
        }
        if (present != capturer) {
            capturer = present;
            captureTime = 0;
        }
        captureTime += GameTime.deltaTime;
        if (captureTime >= CAPTURE_TIME * (1 + magnitude)) {
            setController(present);
        }
    }

    internal Player getController() {
        return controller;
    }

    internal void setController(Player player) {
        controller = player;
        capturer = null;
        captureTime = 0;
    }

    internal MobileUnit getDefendingUnit() {
        foreach (MobileUnit unit in Object.FindObjectsOfType<MobileUnit>()) {
            if (controller != null && unit.getPlayer() == controller && isInside(unit.transform.position)) {
                return unit;
            }
        }
        return null;
    }

    /// <summary>
    /// Grey while nobody controls the region: white would leave Polygon.Update nothing to tint by.
    /// </summary>
    internal Color getControllerColor() {
        return controller == null ? Color.grey : controller.color;
    }

    /// <summary>
    /// Whether the outline crosses a ray from the point an odd number of times.
    /// </summary>
    private bool isInside(Vector3 point) {
        bool inside = false;
        for (int i = 0, j = corners.Length - 1; i < corners.Length; j = i++) {
            Vector3 a = corners[i];
            Vector3 b = corners[j];
            if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x) {
                inside = !inside;
            }
        }
        return inside;
    }
}
}
