/*
 * Scales the GameStats prestige token multiplier by one plus the summed PrestigeTokenMultiplier
 * secondary rates of the assigned managers.
 */
using System.Linq;
using _Project.Scripts.Logic;
using UnityEngine;

namespace _Project.Scripts.Features.Managers.EffectManagers
{
    public class PrestigeTokenEffectManager : AbstractEffectManager
    {
        [SerializeField] private ManagersManager managersManager;
        [SerializeField] private GameStats gameStats;

        public override void UpdateEffect()
        {
            var sumModifier = managersManager.AssignedManagers()
                .Where(model => model.SecondaryEffect == ManagerSecondaryEffectType.PrestigeTokenMultiplier)
                .Sum(model =>
                    ManagerEffectRateLookup.GetSecondaryEffectRate(model.SecondaryEffect, model.Manager.Stars));
            // With no such managers the sum is 0 and the factor is 1; rates of 0.1 and 0.25 give a
            // factor of 1.35.
            gameStats.PrestigeTokenMultiplier *= (1 + sumModifier);
        }
    }
}
