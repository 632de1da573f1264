/*
 * Carries end-of-level results across a scene change, because it survives loads. On the next
 * loaded level it fills and enables a GameOverScreen if one exists, and on a win during a campaign
 * it reports the level as completed. It then destroys its own GameObject.
 */
using UnityEngine;

public class GameOverData : MonoBehaviour {

	public double timePlayed;
	public int unitsLost;
	public int unitsDestroyed;
	public int[] controlPercent;
	public Color localPlayerColor;
	public Color opponentColor;

	internal bool localPlayerWon;

	internal void Awake() {
		DontDestroyOnLoad(this);
	}

	internal void OnLevelWasLoaded(int level) {
		GameOverScreen screen = FindObjectOfType(typeof(GameOverScreen)) as GameOverScreen;
		if (screen != null) {
			screen.hasWon(localPlayerWon);
			// The screen gets whole seconds, with the fraction truncated.
			screen.timePlayed = (int) timePlayed;
			screen.unitsLost = unitsLost;
			screen.unitsDestroyed = unitsDestroyed;
			screen.controlPercent = controlPercent;
			screen.playerColor = localPlayerColor;
			screen.opponentColor = opponentColor;
			screen.enabled = true;
		}
		if (localPlayerWon && Campaign.isPlayingCampaign) {
			Campaign campaign = Campaign.getCurrent();
			if (campaign != null) {
					campaign.levelCompleted();
			}
		}
		localPlayerWon = false;
		Destroy(gameObject);
	}
}
