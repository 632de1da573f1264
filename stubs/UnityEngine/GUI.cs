// A plain stand-in for the Unity engine: only what the project's code calls.
// Each draw prints one line to standard output: that printout is the screen here.
using System;

namespace UnityEngine {

public static class GUI {

    public static int depth;
    public static Color color = Color.white;

    public static void Label(Rect position, string text) {
        Console.WriteLine("GUI.Label " + position + " " + text);
    }

    public static void Label(Rect position, string text, GUIStyle style) {
        Label(position, text);
    }

    public static void DrawTexture(Rect position, Texture image) {
        Console.WriteLine("GUI.DrawTexture " + position + " " + color);
    }

    /// <summary>
    /// Nobody drags it here, so it gives back the value clamped to its range, as Unity does.
    /// </summary>
    public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) {
        value = Math.Clamp(value, leftValue, rightValue);
        Console.WriteLine("GUI.HorizontalSlider " + position + " " + value);
        return value;
    }
}

public class GUIStyle {
    public int fontSize;
}

public class Texture : Object { }

public class Camera : Behaviour {

    public float orthographicSize = 5;

    /// <summary>
    /// The camera whose object is tagged MainCamera.
    /// </summary>
    public static Camera main {
        get {
            foreach (Camera camera in FindObjectsOfType<Camera>()) {
                if (camera.CompareTag("MainCamera")) {
                    return camera;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Orthographic, looking along +z: pixels from the bottom left corner of the screen.
    /// </summary>
    public Vector3 WorldToScreenPoint(Vector3 position) {
        Vector3 local = position - transform.position;
        float pixelsPerUnit = Screen.height / (2 * orthographicSize);
        return new Vector3(Screen.width / 2f + local.x * pixelsPerUnit, Screen.height / 2f + local.y * pixelsPerUnit, local.z);
    }
}
}
