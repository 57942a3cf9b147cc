/*
 * Abstract MonoBehaviour base whose concrete subclasses must implement the parameterless
 * UpdateEffect method.
 */
using _Project.Scripts.Locations;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Features.Managers.EffectManagers
{
    public abstract class AbstractEffectManager : MonoBehaviour
    {
        public abstract void UpdateEffect();
    }
}
