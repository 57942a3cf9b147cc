/*
 * One level whose LOCKED or AVAILABLE status is kept in PlayerPrefs under the key directory_index,
 * for example forest_0. The constructor loads the status and creates a LOCKED entry when none
 * exists. SetAvailable updates both the field and the stored value.
 */
using UnityEngine;

public class Level {
	private readonly int index;
	private readonly string directory;
	private readonly string worldName;
	private readonly string levelName;
	private readonly Settings settings;
	private LevelStatus status;

	public Level(string worldName, string directory, int index) {
		this.index = index;
		this.directory = directory;
		this.worldName = worldName;
		this.levelName = directory + "_" + index;
		this.settings = new Settings ();
		RefreshStatus ();
	}

	/// <summary>
	/// Rereads the stored value, so a status written by another Level object with the same key
	/// shows up here.
	/// </summary>
	public void RefreshStatus() {
		if (settings.HasKey (levelName)) {
			int defaultValue = LevelStatusToValue (LevelStatus.LOCKED);
			int value = settings.ReadInt (levelName, defaultValue);
			status = ValueToLevelStatus (value);
			Debug.Log (string.Format ("[LEVEL] Existing level: {0} with status: {1}", levelName, status));
		} else {
			status = LevelStatus.LOCKED;
			settings.WriteInt (levelName, LevelStatusToValue (status));
			Debug.Log (string.Format ("[LEVEL] Creating new level: {0} with status: {1}", levelName, status));
		}
	}

	/// <summary>
	/// Maps a status to its stored int: AVAILABLE is 1, while LOCKED and any other status fall back
	/// to 2.
	/// </summary>
	private int LevelStatusToValue(LevelStatus status) {
		if (status == LevelStatus.AVAILABLE) {
			return 1;
		} else if (status == LevelStatus.LOCKED) {
			return 2;
		}
		return 2;
	}

	/// <summary>
	/// Reverses LevelStatusToValue; an unknown stored number such as 0 reads as LOCKED.
	/// </summary>
	private LevelStatus ValueToLevelStatus(int value) {
		if (value == 1) {
			return LevelStatus.AVAILABLE;
		} else if (value == 2) {
			return LevelStatus.LOCKED;
		}
		return LevelStatus.LOCKED;
	}

	public string GetWorldName() {
		return worldName;
	}

	public int GetIndex() {
		return index;
	}

	public string GetDirectory() {
		return directory;
	}

	public LevelStatus GetStatus() {
		return status;
	}

	public void SetAvailable() {
		status = LevelStatus.AVAILABLE;
		settings.WriteInt (levelName, LevelStatusToValue (status));
		Debug.Log (string.Format ("[LEVEL] Setting level {0} status to {1}", levelName, status));
	}
}
