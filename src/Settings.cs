/*
 * A thin wrapper over PlayerPrefs where every write is followed by Save, so values reach storage
 * right away. Bools are stored as the ints 1 and 0.
 */
using UnityEngine;

public class Settings {

	public void Clear() {
		PlayerPrefs.DeleteAll ();
	}

	public bool HasKey(string key) {
		return PlayerPrefs.HasKey (key);
	}

	public void DeleteKey(string key) {
		PlayerPrefs.DeleteKey (key);
	}

	public void WriteInt(string key, int value) {
		PlayerPrefs.SetInt (key, value);
		PlayerPrefs.Save ();
	}

	public int ReadInt(string key, int defaultValue) {
		return PlayerPrefs.GetInt (key, defaultValue);
	}

	public void WriteFloat(string key, float value) {
		PlayerPrefs.SetFloat (key, value);
		PlayerPrefs.Save ();
	}

	public float ReadFloat(string key, float defaultValue) {
		return PlayerPrefs.GetFloat (key, defaultValue);
	}

	public void WriteString(string key, string value) {
		PlayerPrefs.SetString (key, value);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// A missing key reads as an empty string.
	/// </summary>
	public string ReadString(string key) {
		return PlayerPrefs.GetString (key, string.Empty);
	}

	public void WriteBool(string key, bool value) {
		PlayerPrefs.SetInt (key, value ? 1 : 0);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// The HasKey check lets a missing key return the given default; any stored int other than 1
	/// reads as false.
	/// </summary>
	public bool ReadBool(string key, bool defaultValue) {
		if (PlayerPrefs.HasKey (key)) {
			return PlayerPrefs.GetInt (key, 0) == 1;
		} else {
			return defaultValue;
		}
	}
}
