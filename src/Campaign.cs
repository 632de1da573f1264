using UnityEngine;

/// <summary>
/// A run of levels, kept across level loads. A level's scene may hold one too: the first stays.
/// </summary>
public class Campaign : MonoBehaviour {

    private static Campaign current;
    public int levelsCompleted;

    public static bool isPlayingCampaign {
        get { return current != null; }
    }

    public static Campaign getCurrent() {
        return current;
    }

    void Awake() {
        if (current == null) {
            current = this;
            DontDestroyOnLoad(this);
        } else if (this != current) {
            Destroy(this);
        }
    }

    public void levelCompleted() {
        levelsCompleted++;
    }
}
