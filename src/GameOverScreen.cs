/*
 * Draws the result with immediate-mode GUI: a headline set by hasWon, the time played, the unit
 * counts, and a bar chart of control samples split between the player's and the opponent's
 * colours.
 */
using UnityEngine;

/// <summary>
/// The game-over level's figures, disabled until GameOverData fills and enables it.
/// </summary>
public class GameOverScreen : MonoBehaviour {

    public int timePlayed;
    public int unitsLost;
    public int unitsDestroyed;
    public int[] controlPercent;
    public Color playerColor;
    public Color opponentColor;
    public Texture barGraphics;
    private bool won;

    public void hasWon(bool won) {
        this.won = won;
    }

    void OnGUI() {
        GUI.depth = 0;
        int lineHeight = Screen.height / 20;
        GUI.Label(new Rect(Screen.width / 4, lineHeight, Screen.width / 2, lineHeight), won ? "You won!" : "You lost!");
        // timePlayed is in seconds: 125 shows as 2:05.
        GUI.Label(new Rect(Screen.width / 4, lineHeight * 2, Screen.width / 2, lineHeight), "Time played: " + timePlayed / 60 + ":" + (timePlayed % 60).ToString("00"));
        GUI.Label(new Rect(Screen.width / 4, lineHeight * 3, Screen.width / 2, lineHeight), "Units lost: " + unitsLost);
        GUI.Label(new Rect(Screen.width / 4, lineHeight * 4, Screen.width / 2, lineHeight), "Units destroyed: " + unitsDestroyed);
        // One bar per control sample, the local player's share from the bottom up.
        int barHeight = Screen.height / 3;
        // Integer division: 8 samples on an 800 px screen give 400 / 8 = 50 px per bar.
        int barWidth = Screen.width / 2 / controlPercent.Length;
        int bottom = lineHeight * 6 + barHeight;
        for (int i = 0; i < controlPercent.Length; i++) {
            // A sample of 40 with a 300 px bar gives 120 px for the player, and the opponent's
            // part fills the 180 px above it.
            int playerHeight = barHeight * controlPercent[i] / 100;
            int x = Screen.width / 4 + i * barWidth;
            GUI.color = playerColor;
            GUI.DrawTexture(new Rect(x, bottom - playerHeight, barWidth, playerHeight), barGraphics);
            GUI.color = opponentColor;
            GUI.DrawTexture(new Rect(x, bottom - barHeight, barWidth, barHeight - playerHeight), barGraphics);
        }
        // GUI.color is global, so it is reset to leave later GUI drawing untinted.
        GUI.color = Color.white;
    }
}
