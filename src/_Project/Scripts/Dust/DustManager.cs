/*
 * Holds the configured DustSO assets and the fixed ordering of dust type ids, including the subset
 * used in play, which ends at RocketDust. It also saves and restores each dust asset's state under
 * the Resources save section. Unlock flags are kept on the shared dust assets, so Awake and
 * OnDestroy relock every entry but the first. UnlockDust sets the flag and raises OnDustUnlocked.
 * On restore, each dust receives its saved token, or has its stored particles and lumps zeroed
 * when no token was saved.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Dust
{
    public class DustManager : MonoBehaviour, ISaveable
    {
        [field: SerializeField] public List<DustSO> DustTypes { private get; set; }
        
        /// <summary>
        /// Filters by membership in the in-game list but keeps the order of the serialized
        /// DustTypes list, not the order of AllDustTypesOrdered.
        /// </summary>
        public List<DustSO> DustTypesInGame => DustTypes.Where(dust => AllDustTypesOrderedInGame.Contains(dust.dustTypeId)).ToList();

        public static readonly List<DustTypeId> AllDustTypesOrdered = new() {
            DustTypeId.CommonDust,
            DustTypeId.Dirt,
            DustTypeId.SandDust,
            DustTypeId.GrassPollen,
            DustTypeId.RoadDust,
            DustTypeId.Sawdust,
            DustTypeId.CoalDust,
            DustTypeId.RocketDust,
            DustTypeId.MoonDust,
            DustTypeId.MarsDust,
            DustTypeId.AsteroidDust,
            DustTypeId.StarDust,
            DustTypeId.CosmicDust
        };
        
        /// <summary>
        /// RocketDust sits at index 7, so the range has 8 entries, CommonDust through RocketDust
        /// inclusive.
        /// </summary>
        public static readonly List<DustTypeId> AllDustTypesOrderedInGame  = AllDustTypesOrdered.GetRange(0, AllDustTypesOrdered.IndexOf(DustTypeId.RocketDust) + 1);

        /// <summary>
        /// Returns true only for RocketDust, the last entry of the in-game range.
        /// </summary>
        public static bool IsLastDustTypeInGame(DustTypeId dustTypeId) => dustTypeId == AllDustTypesOrderedInGame.Last();

        public delegate void DustUnlocked(DustSO dustType);
        
        public static event DustUnlocked OnDustUnlocked;
        public static void UnlockDust(DustSO dustSo)
        {
            dustSo.unlocked = true;
            OnDustUnlocked?.Invoke(dustSo);
        }
        
        private void Awake()
        {
            // Skip(1) relocks every asset except the first in the serialized list; which dust
            // stays unlocked depends on list order, not on its id.
            DustTypes.Skip(1).ToList().ForEach(so =>
            {
                so.unlocked = false;
            });
        }

        private void OnDestroy()
        {
            // Repeats the relock on teardown, leaving the shared assets with the same flags Awake
            // sets.
            DustTypes.Skip(1).ToList().ForEach(so =>
            {
                so.unlocked = false;
            });
        }

        public struct DustManagerModel
        {
            public Dictionary<string, JToken> DustTypes;
        }

        public DustSO GetDustSOById(DustTypeId id) => DustTypes.Find(dust => dust.dustTypeId == id);

        public string GetSaveSectionId() => SaveFileSectionId.Resources.ToString();

        /// <summary>
        /// Each entry is keyed by the dust id's enum name; two assets with the same id would make
        /// ToDictionary throw.
        /// </summary>
        public JToken CaptureState() =>
            JObject.FromObject(new DustManagerModel
            {
                DustTypes = DustTypes.ToDictionary(type => type.dustTypeId.ToString(), type => type.CaptureState())
            });

        public void RestoreState(JToken state)
        {
            var dustModel = state.ToObject<DustManagerModel>();
            foreach (var dust in DustTypes)
            {
                // A dust type with no saved entry under its id name skips RestoreState and falls
                // through to the reset below.
                if (dustModel.DustTypes.TryGetValue(dust.dustTypeId.ToString(), out var dustToken))
                {
                    dust.RestoreState(dustToken);
                    continue;
                }
                
                // The chained assignment sets both stored lumps and stored particles to 0.
                dust.StoredParticles = dust.StoredLumps = 0;
            }
        }
    }
}
