/*
 * Owns the list of vacuum assets, tracks which one is equipped, and saves and restores that choice
 * together with the vacuum on/off flag. EquipVacuum passes the asset to PlayerVacuum and raises
 * OnVacuumEquipped. RestoreState equips first and then sets PlayerVacuum.VacuumEnabled. When
 * SaveManager raises OnLoadEvent, the disabled-controls notice is refreshed from that flag.
 */
using System.Collections.Generic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using _Project.Scripts.UIScripts.HUD;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Project.Scripts.ScriptableObjects.Vacuums
{
    public class VacuumManager : MonoBehaviour, ISaveable
    {
        [SerializeField] private PlayerVacuum playerVacuum;
        [SerializeField] private DisabledControlsNotifications disabledControlsNotifications;
        
        [field: SerializeField] 
        public List<VacuumSO> Vacuums { get; private set; }

        public VacuumId EquippedVacuumId { get; private set; }
        public VacuumSO EquippedVacuum { get; private set; }

        private void Awake()
        {
            SaveManager.OnLoadEvent += OnLoad;
        }

        private void OnDestroy()
        {
            SaveManager.OnLoadEvent -= OnLoad;
        }

        private void OnLoad()
        {
            disabledControlsNotifications.SetVacuumDisabledText(!playerVacuum.VacuumEnabled);
        }

        public VacuumSO GetVacuumById(VacuumId vacuumId) =>
            Vacuums.Find(vacuumSO => vacuumSO.id == vacuumId);
        
        /// <summary>
        /// Resolves the asset lazily: until EquipVacuum runs, EquippedVacuumId holds the enum's
        /// default value, so the first call looks that value up and caches the result.
        /// PlayerVacuum.Start relies on this.
        /// </summary>
        public VacuumSO GetEquippedVacuum()
        {
            // Unity's bool conversion also treats a destroyed asset as missing.
            if (!EquippedVacuum)
            {
                return EquippedVacuum = GetVacuumById(EquippedVacuumId);
            }
            return EquippedVacuum;
        }

        public void EquipVacuum(VacuumId id)
        {
            EquippedVacuumId = id;
            
            var equippedVacuum = GetVacuumById(id);
            EquippedVacuum = equippedVacuum;
            // The id must match an asset in Vacuums, because SetCurrentVacuum reads that asset's
            // fields.
            playerVacuum.SetCurrentVacuum(equippedVacuum);
            
            OnVacuumEquipped?.Invoke(equippedVacuum);
        }

        public string GetSaveSectionId()
        {
            return SaveFileSectionId.PlayerData.ToString();
        }

        public JToken CaptureState()
        {
            var vacuumModel = new VacuumModel()
            {
                EquippedVacuum = EquippedVacuumId,
                VacuumEnabled = playerVacuum.VacuumEnabled
            };
            return JToken.FromObject(vacuumModel);
        }

        public void RestoreState(JToken state)
        {
            var vacuumModel = state.ToObject<VacuumModel>();
            
            // Equipping first means PlayerVacuum already holds the restored vacuum when the next
            // line raises its toggle event.
            EquipVacuum(vacuumModel.EquippedVacuum);
            playerVacuum.VacuumEnabled = vacuumModel.VacuumEnabled;
        }
        
        public class VacuumModel
        {
            [JsonProperty("CurrentVacuum")] [JsonConverter(typeof(Utils.SafeStringEnumConverter))]
            public VacuumId EquippedVacuum;
            
            /// <summary>
            /// Json.NET leaves this initializer in place when the key is absent, so a save without
            /// it restores the vacuum as enabled.
            /// </summary>
            [JsonProperty("VacuumEnabled")]
            public bool VacuumEnabled = true;
        }
        
        public delegate void VacuumEquipEvent(VacuumSO vacuum);

        public event VacuumEquipEvent OnVacuumEquipped;
    }
}
