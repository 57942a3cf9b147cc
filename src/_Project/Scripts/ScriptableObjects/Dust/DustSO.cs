/*
 * Holds the runtime particle and lump counts for one dust type, turns whole groups of particles
 * into lumps, and exposes the lumps as a currency. A write to StoredParticles compresses them
 * using the ParticlesPerLump figure that GameStats computes for this type. That write in turn sets
 * StoredLumps, which raises the lump and currency events before the particle event. An asset's
 * runtime fields outlive scenes, so ResetData wipes the counts, the unlock state, the cached
 * GameStats and all event subscribers on Awake and whenever MainScene unloads. Prestige also
 * clears the counts, and they are saved under a section named after the dust type.
 */
using System;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.SpriteUtil;
using _Project.Scripts.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _Project.Scripts.ScriptableObjects.Dust
{
    [CreateAssetMenu(fileName = "Dust", menuName = "ScriptableObjects/Dust", order = 0)]
    public class DustSO : ScriptableObject, ISaveable, ICurrencyContainer, IPrestigeable
    {
        public DustTypeId dustTypeId;
        [Tooltip("Set to same ID as DustTypeId if it does not unlock a new type")]
        public DustTypeId unlocksDustTypeId;
        [SerializeField] 
        [Tooltip("Leave empty if you want to use the name of the Dust Type Id.")]
        private string name;
        public Color fillColor;
        public Color contourColor;
        public SpriteWrapper[] sprites;
        [Range(0,1)]
        public float particleAlpha = 1;
        public Sprite icon;
        public Sprite particleIcon;
        
        public int lumpBaseWorth = 1;
        public float particleBaseSpawnRate = 1;

        [Range(0.2f, 10f)]
        public float particleSpawnRateMax = 0.2f;
        
        [NonSerialized]
        private GameStats gameStats;

        [HideInInspector]
        public bool unlocked;

        private double particles;
        private double lumps;

        public string Name
        {
            get { return !string.IsNullOrEmpty(name) ? name : dustTypeId.PrettyString(); }
        }

        /// <summary>
        /// The ??= operator tests only for a true C# null, so ResetData clearing this field is what
        /// makes the next read search again for the current scene's GameStats.
        /// </summary>
        private GameStats GameStats => gameStats ??= FindObjectOfType<GameStats>();

        private void Awake()
        {
            ResetData();
        }

        private void OnEnable()
        {
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }
        
        private void OnDisable()
        {
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }

        private void OnSceneUnloaded(Scene scene)
        {
            if (scene.name != "MainScene") return;
            ResetData();
        }
        
        private void ResetData()
        {
            // Assigning null here drops every subscriber, including handlers that belong to
            // objects from the unloaded scene.
            OnParticleAmountChanged = null;
            OnLumpAmountChanged = null;
            OnCurrencyAmountChanged = null;
            
            // Only CommonDust starts unlocked.
            unlocked = dustTypeId == DustTypeId.CommonDust;
            particles = 0;
            lumps = 0;
            gameStats = null;
        }

        #region StoredParticles and StoredLumps

        public delegate void LumpAmountChanged(DustSO dustSO, double changedBy, double totalLumps);
        public delegate void ParticleAmountChanged(DustSO dustSO, double changedBy, double particlesBeforeCompression, double totalParticlesAfterCompression);

        public event ParticleAmountChanged OnParticleAmountChanged;
        public event LumpAmountChanged OnLumpAmountChanged;
        public event CurrencyAmountChanged OnCurrencyAmountChanged;

        public double StoredParticles
        {
            get => particles;
            set
            {
                var difference = value - particles;
                particles = value;
                // Read after the assignment, so it equals the new total before any particles are
                // turned into lumps.
                var particlesBeforeCompression = particles;
                
                var computedDustStats = GameStats.ComputedDustStats;
                // With no stats entry for this type, particles pile up uncompressed.
                if (computedDustStats.ContainsKey(dustTypeId))
                {
                    // Example: with 3 stored and a value of 25 at ParticlesPerLump 10, the
                    // difference is 22, StoredLumps rises by 2 (its events fire even for a rise of
                    // 0), particles become 5, and the event gets (22, 25, 5).
                    StoredLumps += Math.Floor(particles / computedDustStats[dustTypeId].ParticlesPerLump);
                    particles %= computedDustStats[dustTypeId].ParticlesPerLump;
                }

                OnParticleAmountChanged?.Invoke(this, difference, particlesBeforeCompression, particles);
            }
        }
        
        public double StoredLumps
        {
            get => lumps;
            set
            {
                var difference = value - lumps;
                lumps = value;
                OnLumpAmountChanged?.Invoke(this, difference, lumps);
                // Both events carry the same difference and total, because lumps are this dust
                // type's currency.
                OnCurrencyAmountChanged?.Invoke(difference, lumps);
            }
        }
        #endregion

        public double CurrencyAmount
        {
            get => StoredLumps;
            set => StoredLumps = value;
        }

        public void OnPrestige()
        {
            // Goes through the setters, so subscribers see both counts drop to 0.
            StoredParticles = 0;
            StoredLumps = 0;
            unlocked = dustTypeId == DustTypeId.CommonDust;
        }
        
        public enum ColorPart
        {
            None,
            Fill,
            Contour
        }

        public Color GetColor(ColorPart colorPart)
        {
            switch (colorPart)
            {
                case ColorPart.Fill:
                    return fillColor;
                case ColorPart.Contour:
                    return contourColor;
                default:
                    // None and any unlisted value give white.
                    return Color.white;
            }
        }
        
        #region Save Data

        public string GetSaveSectionId()
        {
            return dustTypeId.ToString();
        }

        public JToken CaptureState()
        {
            var model = new DustSOModel
            {
                Particles = StoredParticles,
                Lumps = StoredLumps,
                IsUnlocked = unlocked
            };
            return JObject.FromObject(model);
        }

        public void RestoreState(JToken state)
        {
            var model = state.ToObject<DustSOModel>();
            // Particles are restored first and may compress into lumps, but the next line then
            // overwrites StoredLumps with the saved count. Example: 25 saved particles at 10 per
            // lump leave 5 particles and exactly the saved number of lumps.
            StoredParticles = model.Particles;
            StoredLumps = model.Lumps;
            unlocked = model.IsUnlocked;
        }

        public struct DustSOModel
        {
            public double Particles;
            public double Lumps;
            public bool IsUnlocked;

            public override string ToString()
            {
                return $"DustModel: {Particles} - {IsUnlocked}";
            }
        }
        #endregion
    }
}
