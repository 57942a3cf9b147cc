/*
 * Keeps four persistent counters in PlayerPrefs, each a Stats that pairs a display title with a
 * storage key. The Add methods read the current value, add one and write it back. Reset sets every
 * counter to 0.
 */
using UnityEngine;

public class Statistics {

	public class Stats {
		public readonly string title;
		public readonly string key;
		private readonly Settings settings = new Settings();

		public Stats(string title, string key) {
			this.title = title;
			this.key = key;
		}

		public int GetValue() {
			// A key that was never written reads as 0.
			return settings.ReadInt (key, 0);
		}

		public void Increase() {
			int current = GetValue ();
			// There is no upper bound; past int.MaxValue the addition wraps around under default
			// unchecked arithmetic.
			int next = current + 1;
			settings.WriteInt (key, next);
		}

		public void Reset() {
			settings.WriteInt (key, 0);
		}
	}

	private static readonly Stats StatItemsCollected = new Stats("Items collected:", "stat_items");
	private static readonly Stats StatEnemiesKilled = new Stats("Enemies killed:", "stat_enemies");
	private static readonly Stats StatBoxesExploded = new Stats("Boxes exploded:", "stat_boxes");
	private static readonly Stats StatPlayerDeaths = new Stats("Player deaths:", "stat_deaths");

	/// <summary>
	/// GetAllItems returns counters in this array's order, and Reset walks all four entries.
	/// </summary>
	private static readonly Stats[] StatItems = new Stats[4]{ StatItemsCollected, StatEnemiesKilled, StatBoxesExploded, StatPlayerDeaths };

	public static void Reset() {
		foreach (Stats stats in StatItems) {
			stats.Reset ();
		}
	}

	public static Stats[] GetAllItems() {
		// Returns the internal array, so callers can replace its entries.
		return StatItems;
	}

	public static void AddCollectedItem() {
		Debug.Log ("+1 collected item");
		StatItemsCollected.Increase ();
	}

	public static void AddKilledEnemy() {
		Debug.Log ("+1 killed enemy");
		StatEnemiesKilled.Increase ();
	}

	public static void AddExplodedBox() {
		Debug.Log ("+1 exploded box");
		StatBoxesExploded.Increase ();
	}

	public static void AddPlayerDeath() {
		Debug.Log ("+1 player death");
		StatPlayerDeaths.Increase ();
	}

	public static int GetCollectedItems() {
		return StatItemsCollected.GetValue ();
	}

	public static int GetEnemiesKilled() {
		return StatEnemiesKilled.GetValue ();
	}
}
