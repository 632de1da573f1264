/*
 * Shows a timed hint text once a chosen event fires, on the chosen platform only. Awake subscribes
 * if the platform matches the device type and sets the font size from the screen height. onEvent
 * unsubscribes and starts the countdown, Update runs it, and OnGUI draws only after the delay and
 * while duration remains.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour, EventObserver {

    private const int DEFAULT_WIDTH = 960;
    private const int DEFAULT_HEIGHT = 600;

    public string text;
    private bool hasTriggered = false;

    public float delaySeconds;
    public float durationSeconds;

    public int x;
    public int y;
    public GUIStyle style;
    public bool forceCentre;

    public Game.Events trigger = Game.Events.LevelStarted;
    public Platform platform;

    public void onEvent(Game.Events eventType) {
        Game.EventDispatcher.remove(trigger, this);
        hasTriggered = true;
    }

    void Awake() {
        if (platform == Platform.Both ||
            (platform == Platform.Handheld && SystemInfo.deviceType == DeviceType.Handheld) ||
            (platform == Platform.Desktop && SystemInfo.deviceType == DeviceType.Desktop)) {
            Game.EventDispatcher.listenForEvent(trigger, this);
        }
        style.fontSize = Screen.height / 20;
        // Screens no wider than 0.7 times their height get the smaller font. On 600x1000, 420 <=
        // 1000, so the size is 1000/25 = 40 instead of 50.
        if (Screen.width * 0.7 <= Screen.height) {
            style.fontSize = Screen.height / 25;
        }
    }

    void Update() {
        if(hasTriggered) {
            // The delay runs down first and the display time only after it. Both use real frame
            // time for a level-load hint, and game time for any other trigger.
            if(delaySeconds > 0) {
                delaySeconds -= deltaTime();
            } else if(durationSeconds > 0) {
                durationSeconds -= deltaTime();
            }
        }
    }

    void OnGUI() {
        if (!hasTriggered || delaySeconds > 0f || durationSeconds <= 0f) {
            return;
        }
        GUI.depth = 0;
        // x and y are set for a 960 by 600 layout and scaled to the real screen, so x 480 on a
        // 1920 wide screen becomes 960.
        int posX = x * Screen.width / DEFAULT_WIDTH;
        int posY = y * Screen.height / DEFAULT_HEIGHT;
        int width = Screen.width / 2;
        // Longer texts get wider boxes, from half the screen up to 5/6 above 40 characters. The
        // box height is one font size, so the text is meant to fit on one line.
        if (text.Length > 40) {
            width = Screen.width*5/6;
		} else if (text.Length > 30) {
			width = Screen.width*3/4;
		} else if (text.Length > 20) {
		    width = Screen.width*2/3;
		}
        if (forceCentre) {
            posX = Screen.width/2 - width/2;
        }
        Rect rect = new Rect(posX, posY, width, style.fontSize);
        GUI.Label(rect, text, style);
    }

    private float deltaTime() {
        if (trigger == Game.Events.LevelLoaded) {
            return Time.deltaTime;
        }
        return GameTime.deltaTime;
    }

}
