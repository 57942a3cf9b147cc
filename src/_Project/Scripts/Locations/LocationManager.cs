using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Locations;
using _Project.Scripts.Shops;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.Utils;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Locations
{
    /// <summary>
    /// Knows the locations and the dust types each holds, which ones the player has unlocked, and
    /// where the player is. Home is always unlocked and is where a new game and every prestige
    /// start.
    /// </summary>
    public class LocationManager : MonoBehaviour, ISaveable, IPrestigeable
    {
        /// <summary>
        /// Ordered by LocationId, so "first location" means the earliest in the location chain.
        /// </summary>
        private List<LocationSO> locations;

        /// <summary>
        /// Locations bought in the location shop, kept sorted by LocationId.
        /// </summary>
        private readonly List<LocationId> unlockedLocations = new() { LocationId.Home };

        public delegate void LocationChangedEvent(LocationId from, LocationId to);

        public event LocationChangedEvent OnLocationChangedEvent;

        public LocationId ActiveLocation { get; private set; } = LocationId.Home;

        public List<DustTypeId> ActiveLocationDustTypeIds => LocationDustTypeIds(ActiveLocation);

        /// <summary>
        /// Every dust type found in an unlocked location.
        /// </summary>
        public List<DustTypeId> AvailableDusts =>
            unlockedLocations.SelectMany(LocationDustTypeIds).Distinct().ToList();

        /// <summary>
        /// Locations that were ever unlocked. The location shop adds to it the first time a
        /// location is bought and reads it to grant that location's free manager only once.
        /// </summary>
        public HashSet<LocationId> HasBeenUnlockedLocations { get; } = new();

        private void Awake()
        {
            locations = Resources.LoadAll<LocationSO>("Locations").OrderBy(location => location.locationId).ToList();
            ShopItem.OnItemPurchased += OnItemPurchased;
        }

        private void OnDestroy()
        {
            ShopItem.OnItemPurchased -= OnItemPurchased;
        }

        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            // Location shop items are keyed by their LocationId; buying one unlocks the location.
            if (!id.IsType<LocationId>()) return;

            var locationId = (LocationId)id;
            if (unlockedLocations.Contains(locationId)) return;

            unlockedLocations.Add(locationId);
            unlockedLocations.Sort();
        }

        public List<LocationId> GetUnlockedLocations() => unlockedLocations.ToList();

        /// <summary>
        /// A location missing from the location assets holds no dust.
        /// </summary>
        public List<DustTypeId> LocationDustTypeIds(LocationId locationId) =>
            locations.Find(location => location.locationId == locationId)?.dustTypeIds ?? new List<DustTypeId>();

        public IEnumerable<LocationId> DustTypeLocationIDs(DustTypeId dustTypeId) =>
            locations.Where(location => location.dustTypeIds.Contains(dustTypeId)).Select(location => location.locationId);

        public Sprite GetLocationIcon(LocationId locationId) =>
            locations.Find(location => location.locationId == locationId)?.icon;

        /// <summary>
        /// The icon of the earliest location holding the dust, as a one-layer sprite stack; null
        /// when no location holds it.
        /// </summary>
        public SpriteWrapper[] GetFirstLocationWithDustIcon(DustTypeId dustTypeId)
        {
            var firstLocation = locations.Find(location => location.dustTypeIds.Contains(dustTypeId));
            return firstLocation == null ? null : new[] { new SpriteWrapper { sprite = firstLocation.icon } };
        }

        /// <summary>
        /// Raises OnLocationChangedEvent even when the player is already there; listeners compare
        /// from and to where that matters.
        /// </summary>
        public void Teleport(LocationId locationId)
        {
            var from = ActiveLocation;
            ActiveLocation = locationId;
            OnLocationChangedEvent?.Invoke(from, locationId);
        }

        /// <summary>
        /// Prestige locks every dust type but CommonDust, which only Home holds, so the player is
        /// sent Home. Unlocked locations stay unlocked, like the location shop items.
        /// </summary>
        public void OnPrestige()
        {
            Teleport(LocationId.Home);
        }

        private struct LocationManagerModel
        {
            public LocationId ActiveLocation;
            public List<LocationId> UnlockedLocations;
            public List<LocationId> HasBeenUnlockedLocations;
        }

        public string GetSaveSectionId() => SaveFileSectionId.Locations.ToString();

        public JToken CaptureState() =>
            JObject.FromObject(new LocationManagerModel
            {
                ActiveLocation = ActiveLocation,
                UnlockedLocations = unlockedLocations,
                HasBeenUnlockedLocations = HasBeenUnlockedLocations.ToList()
            });

        /// <summary>
        /// Sets the location without raising OnLocationChangedEvent; the spawners read the active
        /// location's dust types when they start after the load.
        /// </summary>
        public void RestoreState(JToken state)
        {
            var model = state.ToObject<LocationManagerModel>();
            ActiveLocation = model.ActiveLocation;

            unlockedLocations.Clear();
            unlockedLocations.AddRange(model.UnlockedLocations);

            HasBeenUnlockedLocations.Clear();
            HasBeenUnlockedLocations.UnionWith(model.HasBeenUnlockedLocations);
        }
    }
}
