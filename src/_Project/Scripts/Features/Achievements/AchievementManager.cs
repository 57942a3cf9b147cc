/*
 * Collects the enabled achievement components under this object into a dictionary keyed by
 * AchievementId. On each save load it waits until the end of the frame and then calls every
 * collected achievement's OnLoad, which is where subclasses subscribe to their trigger events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Persistence;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements
{
    public class AchievementManager : MonoBehaviour
    {
        public Dictionary<string, AbstractAchievement> Achievements { get; private set; } = new();
    
        private void Awake()
        {
            // Dust-collection achievements are kept only when their dust type is in the game's
            // ordered dust list. ToDictionary throws on a repeated AchievementId, so ids must be
            // unique among the kept children.
            Achievements = GetComponentsInChildren<AbstractAchievement>()
                .Where(achievement => achievement.enabled)
                .Where(achievement => achievement is not Implementations.DustCollectedAchievement dustAchievement || Dust.DustManager.AllDustTypesOrderedInGame.Contains(dustAchievement.dustSO.dustTypeId))
                .ToDictionary(achievement => achievement.AchievementSO.AchievementId, achievement => achievement);
        
            SaveManager.OnLoadEvent += OnLoad;
        }

        private void OnDestroy()
        {
            SaveManager.OnLoadEvent -= OnLoad;
        }
    
        private void OnLoad()
        {
            StartCoroutine(Load());
        }

        private IEnumerator Load()
        {
            // Wait till end of frame to give other achievements time to subscribe to these events in order to catch the events we are about to fire.
            yield return new WaitForEndOfFrame();
            Achievements.Values.ToList().ForEach(achievement => { achievement.OnLoad(); });
        }
    }

}
