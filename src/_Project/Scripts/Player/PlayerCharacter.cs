/*
 * Tracks which character the player picked, shows it on this object's SpriteRenderer, and saves
 * and restores that choice. A choice arrives through the static CharacterRow.OnCharacterSelected
 * event, which is subscribed in Start. RestoreState reuses the same handler, so loading a save
 * also swaps the sprite. Awake must run before either path, because both write to the renderer it
 * caches.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts.Menus.CharacterMenu;
using _Project.Scripts.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Player
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class PlayerCharacter : MonoBehaviour, ISaveable
    {
        [SerializeField]
        private CharacterManager characterManager;

        private SpriteRenderer spriteRenderer;
        
        public CharacterId SelectedCharacterId { get; private set; }

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        
        private void Start()
        {
            CharacterRow.OnCharacterSelected += OnCharacterSelected;
        }

        private void OnDisable()
        {
            // The event is static, so without this removal it would keep calling into this
            // component after it is disabled.
            CharacterRow.OnCharacterSelected -= OnCharacterSelected;
        }
        
        private void OnCharacterSelected(CharacterId characterId)
        {
            SelectedCharacterId = characterId;
            // Shows only the first sprite of the set, and GetSprite falls back to the first
            // entry's set for ids it does not list.
            spriteRenderer.sprite = characterManager.GetSprite(characterId)[0].sprite;
        }

        public string GetSaveSectionId()
        {
            return SaveFileSectionId.PlayerData.ToString();
        }

        public JToken CaptureState()
        {
            var characterModel = new CharacterModel()
            {
                Character = SelectedCharacterId
            };
            return JToken.FromObject(characterModel);
        }

        public void RestoreState(JToken state)
        {
            var characterModel = state.ToObject<CharacterModel>();
            OnCharacterSelected(characterModel.Character);
        }
        
        private struct CharacterModel
        {
            /// <summary>
            /// Stored under the JSON key Character and passed through SafeStringEnumConverter when
            /// writing and reading.
            /// </summary>
            [JsonProperty("Character")] [JsonConverter(typeof(SafeStringEnumConverter))]
            public CharacterId Character;
        }
    }
}
