/*
 * Runs the game's own clock: a static speed factor, a pause flag, and an elapsed time that grows
 * each frame by the scaled, pause-aware deltaTime. Other code reads GameTime.deltaTime and
 * timeElapsed in place of Unity's Time, and the OnGUI slider writes speed directly.
 */
using UnityEngine;

public class GameTime : MonoBehaviour {

    public float maxSpeed = MAX_SPEED;
    public float minSpeed = MIN_SPEED;
    public float defaultSpeed = 1.0f;
    /// <summary>
    /// speed is static and shared, and Start overwrites it from defaultSpeed whenever a GameTime
    /// component starts.
    /// </summary>
    private static float speed = 1f;


    private const float MAX_SPEED = 2.0f;
    private const float MIN_SPEED = 0.5f;
    public static Rect sliderPosition;
    public static Color color;

    public GUIStyle sliderStyle;
    public GUIStyle sliderButtonStyle;
    private static bool _isPaused = false;
    private static float _timeElapsed = 0;

    public static void setSpeed(float newSpeed) {
        speed = newSpeed;
    }

    public static float getSpeed() {
        return speed;
    }

    /// <summary>
    /// Doubles or halves, stopping at the 0.5 to 2 bounds. From 1, the steps are 0.5, 1 and 2.
    /// </summary>
    public static void faster() {
        if (speed < MAX_SPEED) {
            speed = System.Math.Min(speed * 2, MAX_SPEED);
        }
    }

    public static void slower() {
        if (speed > MIN_SPEED) {
            speed = System.Math.Max(speed / 2, MIN_SPEED);
        }
    }

    public static float deltaTime {
        get {
            return _isPaused ? 0 : Time.deltaTime*speed;
        }
    }

    public static float timeElapsed {
        get {
            return _timeElapsed;
        }
    }

    public static void pause(bool enable) {
        _isPaused = enable;
        // A timeScale of 0 also zeroes Unity's own Time.deltaTime, so code that uses raw frame
        // time stops as well.
        Time.timeScale = _isPaused ? 0 : 1;
    }

    public static bool isPaused() {
        return _isPaused;
    }

    void Start() {
        speed = defaultSpeed;
    }

    void Update() {
        _timeElapsed += deltaTime;
    }

    void OnGUI() {
        GUI.depth = 0;
        GUI.color = color;
        if (CheatMode.isDebugging()) {
            // Debug mode widens the slider range to 1/16 through 4, and these values stay on the
            // fields afterwards.
            minSpeed = 1/16.0f;
            maxSpeed = 4;
        }
        speed = GUI.HorizontalSlider(sliderPosition, speed, minSpeed, maxSpeed, sliderStyle, sliderButtonStyle);
        GUI.color = Color.white;
    }
}
