/*
 * Enum of secondary manager effects, with None as default.
 */
namespace _Project.Scripts.Features.Managers
{
    public enum ManagerSecondaryEffectType
    {
        None,
        AllSpawnRate,
        AllAutoVacuum,
        AllMoneyMultiplier,
        PrestigeTokenMultiplier
    }
}
