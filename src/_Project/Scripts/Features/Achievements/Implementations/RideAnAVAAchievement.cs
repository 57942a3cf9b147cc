/*
 * A single-step achievement that unlocks when the player's vacuum is MegaAVA. It checks the
 * current vacuum once on load. Otherwise it listens to OnPlayerVacuumChanged until the first
 * change to MegaAVA, then unsubscribes.
 */
using System;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class RideAnAVAAchievement : AbstractAchievement
    {
        [SerializeField] private PlayerVacuum playerVacuum;

        public override void OnLoad()
        {
            if (IsMaxLevel)
            {
                return;
            }

            // If the vacuum is already MegaAVA at load, the level is raised without subscribing to
            // the event.
            if (playerVacuum.CurrentVacuumInstance.VacuumSO.id.Equals(VacuumId.MegaAVA))
            {
                Level++;
                AchievementUnlocked();
                return;
            }

            playerVacuum.OnPlayerVacuumChanged += OnPlayerVacuumChanged;
        }

        private void OnDestroy()
        {
            playerVacuum.OnPlayerVacuumChanged -= OnPlayerVacuumChanged;
        }

        private void OnPlayerVacuumChanged(VacuumId vacuumId)
        {
            if (!vacuumId.Equals(VacuumId.MegaAVA))
            {
                return;
            }
            
            Level++;
            AchievementUnlocked();
            // Unsubscribing here stops later switches back to MegaAVA from raising Level again.
            playerVacuum.OnPlayerVacuumChanged -= OnPlayerVacuumChanged;
        }
    }
}
