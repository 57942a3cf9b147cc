/*
 * Stores three on/off options in PlayerPrefs through a shared Settings instance. When nothing is
 * stored, sound and music default to on and the left-handed joystick defaults to off.
 */
using UnityEngine;

public class GameOptions {

	private static readonly string KeySoundOn = "option_sound_on";
	private static readonly string KeyMusicOn = "option_music_on";
	private static readonly string KeyLeftHandedJoystick = "option_left_handed_joystick";

	private static Settings settings = new Settings();

	/// <summary>
	/// Deletes only these three keys, so the next reads fall back to the defaults again.
	/// </summary>
	public static void Reset() {
		settings.DeleteKey (KeySoundOn);
		settings.DeleteKey (KeyMusicOn);
		settings.DeleteKey (KeyLeftHandedJoystick);
	}

	public static bool IsSoundOn() {
		return settings.ReadBool (KeySoundOn, true);
	}

	public static void SetSoundOn(bool on) {
		settings.WriteBool (KeySoundOn, on);
	}

	public static bool IsMusicOn() {
		return settings.ReadBool (KeyMusicOn, true);
	}

	public static void SetMusicOn(bool on) {
		settings.WriteBool (KeyMusicOn, on);
	}

	public static bool IsUsingLeftHandedJoystick() {
		return settings.ReadBool (KeyLeftHandedJoystick, false);
	}

	public static void SetUsingLeftHandedJoystick(bool use) {
		settings.WriteBool (KeyLeftHandedJoystick, use);
	}
}
