/*
 * Shows one character's name and sprites and, when clicked, raises a static event carrying that
 * character's id, which every subscriber hears regardless of which row fired.
 */
using System;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts.SpriteUtil;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.CharacterMenu
{
    internal class CharacterRow : MonoBehaviour
    {
        public SpriteStack spriteStack;
        public TextMeshProUGUI title;
        public Button useButton;
        
        public CharacterId CharacterId { get; private set; }

        public static event Action<CharacterId> OnCharacterSelected;

        public void SetCharacter(CharacterId id, SpriteWrapper[] sprites)
        {
            CharacterId = id;
            title.text = id.ToString();
            spriteStack.sprites = sprites;
            spriteStack.ShowStack();
        }

        public void OnClick()
        {
            // Nothing happens when no handler is subscribed; the id sent is whatever SetCharacter
            // last assigned, or the enum's default value if it was never called.
            OnCharacterSelected?.Invoke(CharacterId);
        }

        public void SetAvailable(bool available)
        {
            useButton.interactable = available;
        }
    }
}
