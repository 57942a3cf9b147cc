/*
 * Keeps the player's manager records, keyed by a generated GUID string. It rolls new records from
 * the configured assets, merges several records into one with a star more, and places records into
 * location slots. Each of these changes fires the static OnOwnedManagersChanged event with the
 * live dictionary itself, not a copy. Save data holds the slot count, the free-manager counts and
 * the record list, and loading links each record back to its asset by ManagerId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Managers.Models;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Manager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Features.Managers
{
	public class ManagersManager : MonoBehaviour, ISaveable
	{
		public const int MaxOwnedManagers = 100;
		public delegate void ManagerDataChanged(Dictionary<string, ManagerModel> ownedManagers);
		public delegate void ManagersMerged(ManagerModel primaryManager, List<ManagerModel> discardedManagers, ManagerModel createdManager);

		const int BaseManagerSlots = 5;
		const int SlotBaseCost = 10;
		const int SlotCostIncrease = 10;
		const int SlotMaxCost = 30;

		[SerializeField] ShopManager shopManager;

		public Dictionary<string, ManagerModel> OwnedManagers { get; private set; } = new();
		public Dictionary<ManagerType, int> FreeManagers { get; private set; } = new();

		public int Slots { get; set; } = BaseManagerSlots;

		/// <summary>
		/// One generator for every roll, so rolls made within the same moment stay independent.
		/// </summary>
		private static readonly System.Random SharedRandom = new();

		/// <summary>
		/// Cost grows by 10 for each slot beyond the base 5 and caps at 30. With 5 slots the next
		/// one costs 10, with 6 it costs 20, and from 7 on it stays at 30.
		/// </summary>
		public int NextSlotCost => Math.Min(SlotMaxCost, SlotBaseCost + (Slots + 1 - BaseManagerSlots - 1) * SlotCostIncrease);

		[field: SerializeField] public List<ManagerSO> AllManagers { get; private set; }

		public ManagerModel GetManagerAtLocation(LocationId locationId, int slot) => OwnedManagers.Values.FirstOrDefault(m => m.LocationId == locationId && m.Slot == slot);

		public static event ManagerDataChanged OnOwnedManagersChanged;
		public static event ManagersMerged OnManagersMerged;

		/// <summary>
		/// Counts only records that have both a location and a nonzero slot. CanAssignNewManager is
		/// true while this count is below Slots, so it means at least one slot is unused.
		/// </summary>
		public int GetNumberOfAssignedManagers() => OwnedManagers.Count(m => m.Value.LocationId != LocationId.Undefined && m.Value.Slot != 0);

		/// <returns>True if the player has more managers than slots</returns>
		public bool CanAssignNewManager() => GetNumberOfAssignedManagers() < Slots;

		public IEnumerable<ManagerModel> AssignedManagers() =>
			OwnedManagers.Values
				.Where(m => m.LocationId != LocationId.Undefined)
				.ToList();

		private ManagerSO GetRandomManagerOfType(ManagerType managerType)
		{
			// NextDouble returns a value in [0, 1). For School, up to 0.75 gives 1 star, up to
			// 0.95 gives 2 stars and anything above gives 3, roughly 75%, 20% and 5%. University
			// and Academy split 75/25 between two star levels, and any other type throws.
			var rolls = SharedRandom.NextDouble();

			var randomStars = managerType switch
			{
				ManagerType.School => rolls <= 0.75 ? 1 : rolls <= 0.95 ? 2 : 3,
				ManagerType.University => rolls <= 0.75 ? 3 : 4,
				ManagerType.Academy => rolls <= 0.75 ? 4 : 5,
				_ => throw new ArgumentOutOfRangeException()
			};

			// Sorting by fresh GUIDs shuffles the matches, so each fitting asset is equally
			// likely. FirstOrDefault gives null when no asset has both that type and that star
			// count.
			return AllManagers.Where(m => m.ManagerType == managerType && m.Stars == randomStars)
				.OrderBy(_ => Guid.NewGuid()).FirstOrDefault();
		}

		private ManagerSO GetRandomManagerOfStars(int stars)
		{
			return AllManagers.Where(m => m.Stars == stars)
				.OrderBy(_ => Guid.NewGuid()).FirstOrDefault();
		}

		public ManagerModel CreateNewManager(ManagerType managerType)
		{
			var manager = GetRandomManagerOfType(managerType);
			var primaryEffect = RandomEffect<ManagerPrimaryEffectType>();
			// Below 3 stars no secondary effect is rolled, which matches the lookup: it gives
			// secondary rates only from 3 stars up.
			var secondaryEffect = manager.Stars < 3 ? ManagerSecondaryEffectType.None : RandomEffect<ManagerSecondaryEffectType>();

			var guid = Guid.NewGuid().ToString();
			var model = new ManagerModel
			{
				Guid = guid,
				ManagerId = manager.ManagerId,
				Manager = manager,
				PrimaryEffect = primaryEffect,
				SecondaryEffect = secondaryEffect,
			};

			OwnedManagers.Add(guid, model);
			OnOwnedManagersChanged?.Invoke(OwnedManagers);
			return model;
		}

		/// <returns>The created manager, or null when no asset has a star more; nothing is merged then</returns>
		public ManagerModel MergeManagers(ManagerModel primary, List<ManagerModel> selectedManagers)
		{
			// Returning here before anything is removed means GetRandomManagerOfStars below always
			// finds an asset. A primary at the highest configured star count returns null, and
			// every manager stays owned.
			if (AllManagers.All(m => m.Stars != primary.Manager.Stars + 1)) return null;
			OwnedManagers.Remove(primary.Guid);
			selectedManagers.ForEach(m => { OwnedManagers.Remove(m.Guid); });

			var newManager = GetRandomManagerOfStars(primary.Manager.Stars + 1);

			var guid = Guid.NewGuid().ToString();
			// The new record takes over the primary's location and slot and keeps its primary
			// effect. Its secondary effect is dropped below 3 stars, carried over if the primary
			// had one, and otherwise rolled fresh.
			var model = new ManagerModel
			{
				Guid = guid,
				ManagerId = newManager.ManagerId,
				Manager = newManager,
				LocationId = primary.LocationId,
				Slot = primary.Slot,
				PrimaryEffect = primary.PrimaryEffect,
				SecondaryEffect = newManager.Stars < 3 ? ManagerSecondaryEffectType.None : primary.SecondaryEffect != ManagerSecondaryEffectType.None ? primary.SecondaryEffect : RandomEffect<ManagerSecondaryEffectType>()
			};

			OwnedManagers.Add(guid, model);
			OnOwnedManagersChanged?.Invoke(OwnedManagers);

			OnManagersMerged?.Invoke(primary, selectedManagers, model);

			return model;
		}

		private static T RandomEffect<T>()
		{
			// Enum.GetValues orders the members by their underlying number, and Next(1, Length)
			// never picks index 0, so the lowest-valued member is never returned.
			var values = (T[])Enum.GetValues(typeof(T));
			return values[SharedRandom.Next(1, values.Length)];
		}

		public void AssignManagerToLocation(ManagerModel managerModel, LocationId locationId)
		{
			var slot1Available = OwnedManagers.Values.Any(m => m.LocationId == locationId && m.Slot == 1) == false;
			var slot2Available = OwnedManagers.Values.Any(m => m.LocationId == locationId && m.Slot == 2) == false;
			var hasExtraManagerSlot = shopManager.GetUpgradeItem(PremiumShopItemId.ExtraManagerSlot).IsMaxLevel;

			// Slot 1 is taken first. Slot 2 is used only when it is free and the ExtraManagerSlot
			// upgrade is at max level; otherwise slot 1 is reused and its holder is unassigned.
			// Example: slot 1 taken, slot 2 free and the upgrade not maxed gives slot 1, and its
			// current holder is evicted.
			var targetSlot = slot1Available ? 1 : slot2Available && hasExtraManagerSlot ? 2 : 1;
			var managerInSlot = OwnedManagers.Values.FirstOrDefault(m => m.LocationId == locationId && m.Slot == targetSlot);
			if (managerInSlot != null)
			{
				managerInSlot.LocationId = LocationId.Undefined;
				managerInSlot.Slot = 0;
			}

			// The dictionary indexer throws if this Guid is not a key of OwnedManagers.
			OwnedManagers[managerModel.Guid].LocationId = locationId;
			OwnedManagers[managerModel.Guid].Slot = targetSlot;
			OnOwnedManagersChanged?.Invoke(OwnedManagers);
		}

		public void UnAssignManager(ManagerModel managerModel)
		{
			OwnedManagers[managerModel.Guid].LocationId = LocationId.Undefined;
			OwnedManagers[managerModel.Guid].Slot = 0;
			OnOwnedManagersChanged?.Invoke(OwnedManagers);
		}

		public void DeleteManager(string managerModelGuid)
		{
			OwnedManagers.Remove(managerModelGuid);
			OnOwnedManagersChanged?.Invoke(OwnedManagers);
		}

		public void AddFreeManagers(ManagerType managerType, int count)
		{
			FreeManagers.TryGetValue(managerType, out var existingAmount);
			FreeManagers[managerType] = existingAmount + count;
		}

		public string GetSaveSectionId() => SaveFileSectionId.Managers.ToString();

		public JToken CaptureState()
		{
			return JToken.FromObject(new ManagerInformationModel
			{
				Slots = Slots,
				FreeManagers = FreeManagers,
				Managers = OwnedManagers.Values.ToList()
			});
		}

		public void RestoreState(JToken state)
		{
			var info = state.ToObject<ManagerInformationModel>();
			// Saved slot counts below the base of 5 are raised to 5.
			Slots = Math.Max(BaseManagerSlots, info.Slots);
			FreeManagers = info.FreeManagers;
			OwnedManagers = info.Managers.ToDictionary(model => model.Guid, model => model);

			foreach (var (_, managerModel) in OwnedManagers)
			{
				// Each record's asset is looked up in AllManagers by its ManagerId; First throws
				// when no configured asset has that id.
				managerModel.Manager = AllManagers.First(m => m.ManagerId == managerModel.ManagerId);
				managerModel.ManagerId = managerModel.Manager.ManagerId;
			}

			OnOwnedManagersChanged?.Invoke(OwnedManagers);
		}
	}
}
