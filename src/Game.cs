/*
 * Builds the in-memory list of worlds from the static WorldsCollection specs. RefreshWorldsInfo
 * rebuilds one World per spec, each holding Levels indexed 0 to levelsCount-1. Building them reads
 * PlayerPrefs through the Level and World constructors, and may also write to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Game {

	IList<World> worlds = new List<World> ();

	public void RefreshWorldsInfo() {
		// Clearing first stops repeated refreshes from duplicating the worlds.
		worlds.Clear ();
		PopulateWorlds ();
	}

	private void PopulateWorlds() {
		foreach (WorldsCollection.WorldSpec worldInfo in WorldsCollection.Worlds) {
			IList<Level> levels = DefineLevels (worldInfo.name, worldInfo.directory, worldInfo.levelsCount);
			World world = new World (worldInfo.name, worldInfo.directory, worldInfo.imagePath, worldInfo.pay, levels);
			worlds.Add (world);
		}
	}

	private IList<Level> DefineLevels(string worldName, string directory, int count) {
		Debug.Log (string.Format ("Populating levels. World: {0}, count {1}", worldName, count));
		List<Level> levels = new List<Level> ();
		for (int i = 0; i < count; i++) {
			Level level = new Level (worldName, directory, i);
			levels.Add (level);
		}
		return levels;
	}

	public IList<World> GetWorlds() {
		return worlds;
	}
}
