/*
 * Serializable enum of the three manager tiers, School first.
 */
using System;

namespace _Project.Scripts.Features.Managers
{
    [Serializable]
    public enum ManagerType
    {
        School,
        University,
        Academy
    }
}
