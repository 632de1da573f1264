// A plain stand-in for the Unity engine: only what the project's code calls.
using System;

namespace UnityEngine {

public struct Vector3 {

    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero {
        get { return new Vector3(0, 0, 0); }
    }

    public static Vector3 forward {
        get { return new Vector3(0, 0, 1); }
    }

    public float sqrMagnitude {
        get { return x * x + y * y + z * z; }
    }

    public float magnitude {
        get { return (float) Math.Sqrt(sqrMagnitude); }
    }

    /// <summary>
    /// The unit vector, or zero for a vector too short to have a direction.
    /// </summary>
    public Vector3 normalized {
        get {
            float length = magnitude;
            return length > 1e-5f ? this / length : zero;
        }
    }

    public void Normalize() {
        this = normalized;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) {
        return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3 operator -(Vector3 a, Vector3 b) {
        return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static Vector3 operator -(Vector3 a) {
        return new Vector3(-a.x, -a.y, -a.z);
    }

    public static Vector3 operator *(Vector3 a, float d) {
        return new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public static Vector3 operator *(float d, Vector3 a) {
        return a * d;
    }

    public static Vector3 operator /(Vector3 a, float d) {
        return new Vector3(a.x / d, a.y / d, a.z / d);
    }

    /// <summary>
    /// Near-equality, as in Unity: the difference is shorter than 0.00001.
    /// </summary>
    public static bool operator ==(Vector3 a, Vector3 b) {
        return (a - b).sqrMagnitude < 1e-10f;
    }

    public static bool operator !=(Vector3 a, Vector3 b) {
        return !(a == b);
    }

    public override bool Equals(object other) {
        return other is Vector3 v && x == v.x && y == v.y && z == v.z;
    }

    public override int GetHashCode() {
        return HashCode.Combine(x, y, z);
    }

    /// <summary>
    /// The angle between the two, in degrees from 0 to 180.
    /// </summary>
    public static float Angle(Vector3 from, Vector3 to) {
        float lengths = (float) Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
        if (lengths < 1e-15f) {
            return 0;
        }
        double cosine = Math.Clamp(Dot(from, to) / lengths, -1.0, 1.0);
        return (float) (Math.Acos(cosine) * 180 / Math.PI);
    }

    public static Vector3 Cross(Vector3 a, Vector3 b) {
        return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public static float Dot(Vector3 a, Vector3 b) {
        return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public static float Distance(Vector3 a, Vector3 b) {
        return (a - b).magnitude;
    }

    public override string ToString() {
        return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }
}

public struct Vector2 {

    public float x;
    public float y;

    public Vector2(float x, float y) {
        this.x = x;
        this.y = y;
    }
}

public struct Quaternion {

    private float x, y, z, w;

    private Quaternion(float x, float y, float z, float w) {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    /// <summary>
    /// Turns z degrees around the z axis, then x around x, then y around y, as Unity does.
    /// </summary>
    public static Quaternion Euler(float x, float y, float z) {
        return axis(0, 1, 0, y) * axis(1, 0, 0, x) * axis(0, 0, 1, z);
    }

    private static Quaternion axis(float ax, float ay, float az, float degrees) {
        double half = degrees * Math.PI / 360;
        float sin = (float) Math.Sin(half);
        return new Quaternion(ax * sin, ay * sin, az * sin, (float) Math.Cos(half));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
        return new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
        return new Vector3(r.x, r.y, r.z);
    }
}

public struct Color {

    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a) {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public Color(float r, float g, float b) : this(r, g, b, 1) { }

    public static Color red { get { return new Color(1, 0, 0); } }
    public static Color green { get { return new Color(0, 1, 0); } }
    public static Color blue { get { return new Color(0, 0, 1); } }
    public static Color cyan { get { return new Color(0, 1, 1); } }
    public static Color black { get { return new Color(0, 0, 0); } }
    public static Color white { get { return new Color(1, 1, 1); } }
    public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }

    public override string ToString() {
        return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }
}

public struct Rect {

    public float x;
    public float y;
    public float width;
    public float height;

    public Rect(float x, float y, float width, float height) {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public override string ToString() {
        return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }
}

public static class Mathf {
    public static float Abs(float f) {
        return Math.Abs(f);
    }
}
}
