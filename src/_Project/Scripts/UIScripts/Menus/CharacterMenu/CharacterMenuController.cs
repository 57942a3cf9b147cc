/*
 * Builds one row per character sprite entry on the scene's CharacterManager, then keeps each row's
 * use button enabled except for the character the player currently has selected. Rows are created
 * in Awake, and the PlayerCharacter is found in Start before the first availability pass. While
 * the menu is enabled, each selection event raised by any row triggers a fresh pass that re-reads
 * the player's selected id.
 */
using System.Collections.Generic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus.CharacterMenu
{
    public class CharacterMenuController : MonoBehaviour
    {
        public Transform content;
        public GameObject rowPrefab;

        private readonly List<CharacterRow> characterRows = new List<CharacterRow>();
        private PlayerCharacter playerCharacter;

        private void Awake()
        {
            foreach (var item in FindObjectOfType<CharacterManager>().characterSprites)
            {
                GameObject newGameObject = Instantiate(rowPrefab, content, false);
                newGameObject.transform.localScale = Vector3.one;
                CharacterRow row = newGameObject.GetComponent<CharacterRow>();
                row.SetCharacter(item.id, item.sprites);
                characterRows.Add(row);
            }
        }

        private void Start()
        {
            playerCharacter = FindObjectOfType<PlayerCharacter>();
            UpdateRowAvailability();
        }

        private void UpdateRowAvailability()
        {
            CharacterId selectedCharacterId = playerCharacter.SelectedCharacterId;
            foreach (var row in characterRows)
            {
                // A row is interactable exactly when its character differs from the selected one,
                // so only the selected character's button is disabled.
                row.SetAvailable(selectedCharacterId != row.CharacterId);
            }
        }

        private void OnEnable()
        {
            CharacterRow.OnCharacterSelected += OnCharacterSelected;
        }

        private void OnDisable()
        {
            CharacterRow.OnCharacterSelected -= OnCharacterSelected;
        }

        private void OnCharacterSelected(CharacterId characterId)
        {
            UpdateRowAvailability();
        }
    }
}
