/*
 * Base component for sound players, giving subclasses a SoundManager reference assigned in the
 * Unity inspector.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using UnityEngine;

namespace _Project.Scripts.SoundScripts
{
    public abstract class AbstractSoundPlayer : MonoBehaviour
    {
        [SerializeField] protected SoundManager soundManager;
    }
}
