/*
 * Holds one world's display data and its Level list. The constructor marks the first level
 * available, so every non-empty world starts with level 0 unlocked in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class World {
	private readonly string name;
	private readonly string directory;
	private readonly string imagePath;
	private readonly IList<Level> levels;
	private readonly bool pay;

	public World(string name, string directory, string imagePath, bool pay, IList<Level> levels) {
		this.name = name;
		this.directory = directory;
		this.imagePath = imagePath;
		this.pay = pay;
		this.levels = levels;
		if (levels.Count > 0) {
			SetLevelAvailable (0);
		}
	}

	public string GetName() {
		return name;
	}

	public string GetDirectory() {
		return directory;
	}

	public string GetImagePath() {
		return imagePath;
	}

	public bool NeedToPay() {
		return pay;
	}

	public int GetLevelsCount() {
		return levels.Count;
	}

	public LevelStatus GetLevelStatus(int index) {
		return levels [index].GetStatus ();
	}

	public void SetLevelAvailable(int index) {
		// An index at or past the count is ignored; for example, unlocking index 5 of a 5-level
		// world writes nothing.
		if (index < levels.Count) {
			levels [index].SetAvailable ();
		}
	}
}
