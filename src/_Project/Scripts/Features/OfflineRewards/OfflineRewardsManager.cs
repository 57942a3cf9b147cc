/*
 * Grants dust for the time the game was closed. The time of the last save is stored in the Time
 * save section. The first stats-compute event measures the time since then, caps it at
 * MaxOfflineTimeMinutes and, if at least a minute has passed, computes each dust's reward, adds it
 * to storage and opens the rewards menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Managers.EffectManagers;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Locations;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.UIScripts.Menus;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Features.OfflineRewards
{
	public class OfflineRewardsManager : MonoBehaviour, ISaveable
	{
		public MenuSO offlineRewardsMenuSO;
		[SerializeField] GameStats gameStats;
		[SerializeField] DustManager dustManager;
		[SerializeField] MenuManager menuManager;
		[SerializeField] DustTimeCalculator dustTimeCalculator;
		[SerializeField] Managers.ManagersManager managersManager;
		[SerializeField] LocationManager locationManager;

		void Awake()
		{
			GameStats.OnGameStatComputeEvent += OnGameStatComputeEvent;
			SaveManager.OnBeforeSaveEvent += OnBeforeSaveEvent;
		}

		private void OnDisable()
		{
			GameStats.OnGameStatComputeEvent -= OnGameStatComputeEvent;
			SaveManager.OnBeforeSaveEvent -= OnBeforeSaveEvent;
		}

		/// <summary>
		/// Starts at the current time, so without restored save data the measured offline time is
		/// near zero and no reward is given.
		/// </summary>
		DateTime lastLogoutTime = DateTime.UtcNow;
		void OnBeforeSaveEvent() => lastLogoutTime = DateTime.UtcNow;

		void OnGameStatComputeEvent()
		{
			// Unsubscribes itself before doing any work, so this subscription computes rewards
			// only once.
			GameStats.OnGameStatComputeEvent -= OnGameStatComputeEvent;
			var minutesInTotal = Math.Min((DateTime.UtcNow - lastLogoutTime).TotalMinutes, gameStats.MaxOfflineTimeMinutes);
			if (minutesInTotal < 1) return;
			ProcessOfflineRewards(minutesInTotal);
		}

		public Dictionary<DustSO, double> ProcessOfflineRewards(
			double offlineMinutes,
			bool addRewards = true,
			bool showMenu = true
		)
		{
			AutoVacuumEffectManager.ComputeEffects(
				managersManager,
				out var primaryEffectMultiplier,
				out var secondaryEffectMultiplier,
				0.5f);

			var dustLumpRewards = dustManager.DustTypesInGame
				.Where(so => so.unlocked)
				.ToDictionary(
					so => so,
					so =>
					{
						var allPrimaryEffects = locationManager.DustTypeLocationIDs(so.dustTypeId)
							.Sum(locationId => primaryEffectMultiplier.GetValueOrDefault(locationId, 0));

						var particleLumpsPerMin = dustTimeCalculator.GetParticleLumpsPerMin(so);
						var lumpsPerMin = dustTimeCalculator.GetLumpsPerMin(so);

						// Each dust earns a base 3% of its online rate, plus the summed primary
						// multipliers of its locations, plus the secondary multiplier. Example:
						// 100 lumps per minute over 60 minutes with no managers gives 100 × 60 ×
						// 0.03 = 180. With 0.10 primary and 0.02 secondary the factor is 0.15,
						// which gives 900.
						var particleReward = particleLumpsPerMin * offlineMinutes * (0.03f + allPrimaryEffects + secondaryEffectMultiplier);
						var lumpReward = lumpsPerMin * offlineMinutes * (0.03f + allPrimaryEffects + secondaryEffectMultiplier);
						return particleReward + lumpReward;
					});

			// With addRewards and showMenu both false the method only returns the computed
			// amounts: nothing is stored and no menu opens.
			if (addRewards)
				AddRewards(dustLumpRewards);

			if (!showMenu) return dustLumpRewards;
			var menu = menuManager.OpenMenu(offlineRewardsMenuSO, true);
			menu.GetComponent<OfflineRewardsMenuController>().ShowRewards(offlineMinutes, dustLumpRewards);

			return dustLumpRewards;
		}

		void AddRewards(Dictionary<DustSO, double> dustLumpRewards)
		{
			foreach (var (so, reward) in dustLumpRewards) so.StoredLumps += reward;
		}

		public string GetSaveSectionId() => SaveFileSectionId.Time.ToString();

		public JToken CaptureState() => JToken.FromObject(new OfflineRewardsModel { LastLogoutTime = lastLogoutTime });

		public void RestoreState(JToken state)
		{
			var loadedState = state.ToObject<OfflineRewardsModel>();
			lastLogoutTime = loadedState.LastLogoutTime;
		}

		private struct OfflineRewardsModel
		{
			[JsonProperty(nameof(LastLogoutTime))]
			public DateTime LastLogoutTime;
		}
	}
}
