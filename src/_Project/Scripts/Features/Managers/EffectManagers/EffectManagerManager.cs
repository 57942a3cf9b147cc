/*
 * Relays game-stat recomputation to every AbstractEffectManager found under this object in Awake,
 * calling UpdateEffect on each when GameStats raises its compute event. Changes to owned managers
 * ask GameStats to update, but only after the first compute event has run.
 */
using System.Collections.Generic;
using _Project.Scripts.Features.Managers.Models;
using _Project.Scripts.Logic;
using UnityEngine;

namespace _Project.Scripts.Features.Managers.EffectManagers
{
    public class EffectManagerManager : MonoBehaviour
    {
        [SerializeField] private GameStats gameStats;

        private List<AbstractEffectManager> effectManagers;
        private bool initialized;

        private void Awake()
        {
            effectManagers = new (GetComponentsInChildren<AbstractEffectManager>());
            ManagersManager.OnOwnedManagersChanged += OnOwnedManagersChanged;
            GameStats.OnGameStatComputeEvent += OnGameStatComputeEvent;
        }

        private void OnDestroy()
        {
            ManagersManager.OnOwnedManagersChanged -= OnOwnedManagersChanged;
            GameStats.OnGameStatComputeEvent -= OnGameStatComputeEvent;
        }

        private void OnOwnedManagersChanged(Dictionary<string, ManagerModel> ownedManagers)
        {
            if (!initialized) return;
            
            gameStats.UpdateGameStats();
        }

        private void OnGameStatComputeEvent()
        {
            foreach (var effectManager in effectManagers) effectManager.UpdateEffect();
            // Until this is set, OnOwnedManagersChanged ignores owned-manager changes.
            initialized = true;
        }
    }
}
