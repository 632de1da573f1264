/*
 * Gives integer-backed names for sound tracks and for track categories.
 */
namespace SoundSystem {
    public enum TrackName {
        mainMenuMusicSound = 0, menuButtonPressSound, laserSound, deathSound, spawnSound, upgraderSound, unitCollisionSound,
        captureBaseSound, unitSwapButtonSound,
        /// <summary>
        /// Values run on from 0, so levelMusicSound1 is 9 and levelMusicSound6 is 14.
        /// </summary>
        levelMusicSound1, levelMusicSound2, levelMusicSound3, levelMusicSound4, levelMusicSound5, levelMusicSound6
    };

    /// <summary>
    /// Values are effects 0, music 1 and all 2.
    /// </summary>
    public enum TrackType { effects = 0, music, all };
}
