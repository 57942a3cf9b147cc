/*
 * Enum of primary manager effects, with None as default.
 */
namespace _Project.Scripts.Features.Managers
{
    public enum ManagerPrimaryEffectType
    {
        None,
        SpawnRate,
        AutoVacuum,
        MoneyMultiplier
    }
}
