/*
 * Drives the settings screen. Awake reports the visit to analytics and removes the remove-ads
 * button once that product is bought. Start sets each of three toggles from GameOptions and
 * attaches a listener. Each listener saves the new value, applies sound or music to SoundManager
 * right away, and reports the tap to analytics.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOptionsManager : MonoBehaviour {

	public Toggle soundOptionToggle;
	public Toggle musicOptionToggle;
	public Toggle joystickOptionToggle;

	void Awake() {
		AnalyticsManager.EnterSettingsScreen (SettingsScreenArguments.cameFromLevelScreen);
		ManageRemoveAdsButtonState ();
	}

	private void ManageRemoveAdsButtonState() {
		GameObject removeAdsButton = Objects.FindByName (Objects.Ads.RemoveAdsButton);
		// The button lookup may find nothing, so the null check stops Destroy from running on a
		// missing object.
		if (removeAdsButton && Purchaser.IsProductBought(Products.RemoveAds)) {
			Destroy (removeAdsButton);
		}
	}

	// Use this for initialization
	void Start () {
		AddSoundOptionHandler ();
		AddMusicOptionHandler ();
		AddJoystickOptionHandler ();
	}

	private void AddSoundOptionHandler() {
		// The stored value is applied before the listener is added, so loading it fires no save
		// and no analytics event.
		soundOptionToggle.isOn = GameOptions.IsSoundOn ();
		soundOptionToggle.toggleTransition = Toggle.ToggleTransition.Fade;
		soundOptionToggle.onValueChanged.AddListener ((bool enabled)=>{
			bool isOn = soundOptionToggle.isOn;
			GameOptions.SetSoundOn(isOn);
			SoundManager.SetSoundOn(isOn);
			AnalyticsManager.TapSoundOption(isOn);
		});
	}

	private void AddMusicOptionHandler() {
		musicOptionToggle.isOn = GameOptions.IsMusicOn ();
		musicOptionToggle.toggleTransition = Toggle.ToggleTransition.Fade;
		musicOptionToggle.onValueChanged.AddListener ((bool enabled)=>{
			bool isOn = musicOptionToggle.isOn;
			GameOptions.SetMusicOn(isOn);
			SoundManager.SetMusicOn(isOn);
			AnalyticsManager.TapMusicOption(isOn);
		});
	}

	private void AddJoystickOptionHandler() {
		joystickOptionToggle.isOn = GameOptions.IsUsingLeftHandedJoystick ();
		joystickOptionToggle.toggleTransition = Toggle.ToggleTransition.Fade;
		joystickOptionToggle.onValueChanged.AddListener ((bool enabled)=>{
			bool isOn = joystickOptionToggle.isOn;
			GameOptions.SetUsingLeftHandedJoystick(isOn);
			AnalyticsManager.TapJoystickOption(isOn);
		});
	}
}
