/*
 * Unlocks once the Robot character is selected. On load it checks the PlayerCharacter found in the
 * scene. Otherwise it waits on the static CharacterRow.OnCharacterSelected event and unsubscribes
 * after the first Robot selection.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using _Project.Scripts.UIScripts.Menus.CharacterMenu;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class RobotCharacterAchievement : AbstractAchievement
    {
        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            if (FindObjectOfType<PlayerCharacter>().SelectedCharacterId == CharacterId.Robot)
            {
                Unlocked();
                return;
            }

            CharacterRow.OnCharacterSelected += OnCharacterSelected;
        }
        
        private void OnDestroy()
        {
            // The event is static, so the handler must be removed when this object is destroyed or
            // it would still be called afterwards.
            CharacterRow.OnCharacterSelected -= OnCharacterSelected;
        }
        
        private void OnCharacterSelected(CharacterId characterId)
        {
            if (characterId != CharacterId.Robot)
            {
                return;
            }

            Unlocked();
            CharacterRow.OnCharacterSelected -= OnCharacterSelected;
        }

        /// <summary>
        /// Shared by the load check and the event handler, so both paths raise the level the same
        /// way.
        /// </summary>
        private void Unlocked()
        {
            Level++;
            AchievementUnlocked();
        }
    }
}
