// A plain stand-in for the Unity engine: only what the project's code calls.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Collider : Component { }

/// <summary>
/// A box of the given size around the object's position plus center.
/// </summary>
public class BoxCollider : Collider {
    public Vector3 center;
    public Vector3 size = new Vector3(1, 1, 1);
}

public struct RaycastHit {
    public Collider collider { get; internal set; }
}

public static class LayerMask {

    private static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
        { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        { "Units", 8 }
    };

    public static int GetMask(params string[] layerNames) {
        int mask = 0;
        foreach (string layerName in layerNames) {
            mask |= 1 << layers[layerName];
        }
        return mask;
    }
}

public static class Physics {

    /// <summary>
    /// Every layer but Ignore Raycast.
    /// </summary>
    public const int DefaultRaycastLayers = ~4;

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) {
        return Raycast(origin, direction, maxDistance, DefaultRaycastLayers);
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
        RaycastHit hit;
        return cast(origin, direction, out hit, maxDistance, layerMask);
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
        return cast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
    }

    /// <summary>
    /// The nearest box on an active object of a layer in the mask. A ray that starts inside a box
    /// does not hit it.
    /// </summary>
    private static bool cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
        hitInfo = new RaycastHit();
        float nearest = maxDistance;
        direction = direction.normalized;
        foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>()) {
            float distance;
            if ((layerMask & (1 << box.gameObject.layer)) != 0 && hits(box, origin, direction, nearest, out distance)) {
                nearest = distance;
                hitInfo.collider = box;
            }
        }
        return hitInfo.collider != null;
    }

    private static bool hits(BoxCollider box, Vector3 origin, Vector3 direction, float maxDistance, out float distance) {
        Vector3 middle = box.transform.position + box.center;
        float[] min = { middle.x - box.size.x / 2, middle.y - box.size.y / 2, middle.z - box.size.z / 2 };
        float[] max = { middle.x + box.size.x / 2, middle.y + box.size.y / 2, middle.z + box.size.z / 2 };
        float[] from = { origin.x, origin.y, origin.z };
        float[] along = { direction.x, direction.y, direction.z };
        float near = 0;
        float far = maxDistance;
        bool inside = true;
        for (int axis = 0; axis < 3; axis++) {
            inside &= from[axis] >= min[axis] && from[axis] <= max[axis];
            if (Math.Abs(along[axis]) < 1e-9f) {
                if (from[axis] < min[axis] || from[axis] > max[axis]) {
                    near = float.MaxValue;
                }
                continue;
            }
            float t1 = (min[axis] - from[axis]) / along[axis];
            float t2 = (max[axis] - from[axis]) / along[axis];
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
        }
        distance = near;
        return !inside && near <= far;
    }
}
}
