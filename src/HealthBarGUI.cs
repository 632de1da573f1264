/*
 * Draws a health bar below each active, visible MobileUnit of every Production, with sizes scaled
 * to the screen. Drawing begins only after the LevelLoaded event. At that point the productions
 * array is filled from the scene if none were set in the inspector.
 */
using UnityEngine;

public class HealthBarGUI : MonoBehaviour, EventObserver {

    public Production[] productions;
    public Texture healthBarGraphics;
    private Game.Events trigger = Game.Events.LevelLoaded;
    public int yOffset = 40;
    public int barWidth = 40;
    public int barHeight = 10;
    
    private bool hasTriggered = false;
    
    private void Awake() {
        Game.EventDispatcher.listenForEvent(trigger, this);
    }

    public void onEvent(Game.Events eventType) {
        init();
        hasTriggered = true;
    }

    private void init() {
        if (productions == null || productions.Length == 0) {
            productions = FindObjectsOfType(typeof(Production)) as Production[];
        }
    }

    private void OnGUI() {
        if (!hasTriggered) {
            return;
        }
        for (int i = 0; i < productions.Length; i++) {
            showHealthBars(productions[i].units);
        }
    }

    private void showHealthBars(IUnit[] units) {
        for (int i = 0; i < units.Length; i++) {
            if (units[i] is MobileUnit) {
                showHealthBar(units[i] as MobileUnit);
            }
        }
    }

    private void showHealthBar(MobileUnit unit) {
        if (unit != null && unit.gameObject != null && unit.gameObject.activeSelf && unit.isVisible()) {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(unit.transform.position);
            showHealthBarAtPos(unit.getHealth(), screenPos);
        }
    }

    protected virtual void showHealthBarAtPos(double health, Vector3 screenPos) {
        // Sizes are in thousandths of the screen. With health 1, barWidth 40 and a 1000 pixel wide
        // screen the bar is 40 pixels wide, and health 0.5 gives 20 pixels, centred on the unit's
        // x.
        int healthSize = (int) (health * Screen.width * barWidth /1000);
        int healthThickness = Screen.height * barHeight/1000;
        int x = (int) screenPos.x - healthSize/2;
        int offset = Screen.height * yOffset/1000;
        // Screen y grows upward and GUI y grows downward, so the value is flipped and then pushed
        // down by the offset, which puts the bar below the unit.
        int y = Screen.height - (int) screenPos.y + offset;
        Rect rect = new Rect(x, y, healthSize, healthThickness);
        GUI.DrawTexture(rect, healthBarGraphics);
    }
}
