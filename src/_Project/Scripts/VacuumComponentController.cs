/*
 * Turns a list of behaviours on while the player's vacuum is enabled and off while it is disabled.
 * It listens to the vacuum's toggle event for as long as this object is enabled.
 */
using System.Collections.Generic;
using _Project.Scripts.Player;
using UnityEngine;

namespace _Project.Scripts
{
    public class VacuumComponentController : MonoBehaviour
    {
        public List<Behaviour> behaviours;

        private PlayerVacuum playerVacuum;

        private void OnEnable()
        {
            playerVacuum = FindObjectOfType<PlayerVacuum>();
            playerVacuum.OnPlayerVacuumToggled += OnPlayerVacuumToggled;
            // Applies the current state right away, so the behaviours match before any toggle
            // event arrives.
            OnPlayerVacuumToggled(playerVacuum.VacuumEnabled);
        }

        private void OnDisable()
        {
            // Unsubscribing here keeps the event from calling a disabled or destroyed controller.
            playerVacuum.OnPlayerVacuumToggled -= OnPlayerVacuumToggled;
        }

        private void OnPlayerVacuumToggled(bool isOn)
        {
            foreach (var behaviour in behaviours) behaviour.enabled = isOn;
        }
    }
}
