/*
 * Prepares the level chooser screen. Awake builds the world data, applies the saved sound and
 * music options, starts the menu music, sets the time scale to 1 and logs analytics. Start shows
 * the ads banner.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelChooser : MonoBehaviour {

	Game game = new Game();

	void Awake() {
		game.RefreshWorldsInfo ();
		SoundManager.SetSoundOn (GameOptions.IsSoundOn());
		SoundManager.SetMusicOn (GameOptions.IsMusicOn ());
		SoundManager.PlayMusic (Audio.MUSIC_MENU);
		RestoreTimeScaleOnExitFromPause ();
		AnalyticsManager.EnterLevelChooserScreen(ChooseLevelArguments.selectedWorld);
	}

	private void RestoreTimeScaleOnExitFromPause() {
		Time.timeScale = 1;
	}

	void Start () {
		AdsBanner banner = Objects.FindByName (Objects.Ads.BannerName).GetComponent<AdsBanner>();
		if (banner) {
			banner.Show ();
		}
	}

	public World GetWorldWithIndex(int index) {
		// The index follows the order of WorldsCollection.Worlds; an out-of-range index throws.
		return game.GetWorlds () [index];
	}
}
