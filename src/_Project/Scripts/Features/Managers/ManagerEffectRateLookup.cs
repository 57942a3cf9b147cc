using System.Collections.Generic;

namespace _Project.Scripts.Features.Managers
{
	/// Returns the multiplier rate for a manager effect. For example 0.05 = 5%
	public static class ManagerEffectRateLookup
	{
		/// <summary>
		/// Indexed by stars - 1, so each array needs one entry per star from 1 up to 6.
		/// </summary>
		private static readonly Dictionary<ManagerPrimaryEffectType, float[]> PrimaryEffectRates = new()
		{
			{ ManagerPrimaryEffectType.SpawnRate, new[] { 0.05f, 0.10f, 0.15f, 0.20f, 0.25f, 0.30f } },
			{ ManagerPrimaryEffectType.AutoVacuum, new[] { 0.05f, 0.10f, 0.15f, 0.20f, 0.25f, 0.30f } },
			{ ManagerPrimaryEffectType.MoneyMultiplier, new[] { 0.10f, 0.30f, 0.50f, 0.70f, 0.90f, 1.10f } },
		};

		/// <summary>
		/// Indexed by stars - 3, covering 3 to 6 stars, four entries each.
		/// </summary>
		private static readonly Dictionary<ManagerSecondaryEffectType, float[]> SecondaryEffectRates = new()
		{
			{ ManagerSecondaryEffectType.AllSpawnRate, new[] { 0.01f, 0.02f, 0.03f, 0.05f } },
			{ ManagerSecondaryEffectType.AllAutoVacuum, new[] { 0.01f, 0.02f, 0.03f, 0.05f } },
			{ ManagerSecondaryEffectType.AllMoneyMultiplier, new[] { 0.05f, 0.10f, 0.15f, 0.20f } },
			{ ManagerSecondaryEffectType.PrestigeTokenMultiplier, new[] { 0.10f, 0.20f, 0.30f, 0.50f } },
		};

		/// <param name="stars">Index starts at 1</param>
		public static float GetPrimaryEffectRate(ManagerPrimaryEffectType effectType, int stars) => effectType switch
		{
			ManagerPrimaryEffectType.None => 0,
			_ => PrimaryEffectRates[effectType][stars - 1]
		};

		/// <param name="stars">Index starts at 1</param>
		public static float GetSecondaryEffectRate(ManagerSecondaryEffectType effectType, int stars)
		{
			// Secondary effects start from 3 stars, remove the first 2 from the queried amount.
			stars -= 2;

			// For stars 1 and 2 the shifted value is -1 or 0; both return 0 here, as secondary
			// effects have no rate below 3 stars. Example: 5 stars gives index 2, so
			// AllAutoVacuum is 0.03.
			return effectType switch
			{
				ManagerSecondaryEffectType.None => 0,
				_ when stars <= 0 => 0,
				_ => SecondaryEffectRates[effectType][stars - 1]
			};
		}

		/// <summary>
		/// Unknown or None effects give an empty string, which leaves the hover panel blank.
		/// </summary>
		public static string GetPrimaryEffectDescription(ManagerPrimaryEffectType managerModelPrimaryEffect) => managerModelPrimaryEffect switch
		{
			ManagerPrimaryEffectType.SpawnRate => "Increase Spawn Rate Of Dust At The Location.",
			ManagerPrimaryEffectType.AutoVacuum => "Automatically Vacuum Dust At The Location.",
			ManagerPrimaryEffectType.MoneyMultiplier => "Increase Money Multiplier For The Dust At The Location.",
			_ => "",
		};

		public static string GetSecondaryEffectDescription(ManagerSecondaryEffectType managerSecondaryEffectType) => managerSecondaryEffectType switch
		{
			ManagerSecondaryEffectType.AllSpawnRate => "Increase Spawn Rate Of Dust At All Locations.",
			ManagerSecondaryEffectType.AllAutoVacuum => "Automatically Vacuum Dust At All Locations<br>Even When Offline. (50% Of Rate When Offline)",
			ManagerSecondaryEffectType.AllMoneyMultiplier => "Increase Money Multiplier For Dust At All Locations.",
			ManagerSecondaryEffectType.PrestigeTokenMultiplier => "Increase Prestige Token Multiplier.",
			_ => "",
		};
	}
}
