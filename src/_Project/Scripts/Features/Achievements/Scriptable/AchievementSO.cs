/*
 * Asset holding one achievement's id, per-level display entries, level cap and menu flags. The
 * title, description and icon lookups walk the entries up to the requested level and use the
 * latest entry that has that field set. An entry can therefore leave a field empty to keep the
 * previous level's value.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements.Scriptable
{
    [CreateAssetMenu(fileName = "Achievement", menuName = "ScriptableObjects/Achievement", order = 0)]
    public class AchievementSO : ScriptableObject
    {
        [field: Dropdown(nameof(AchievementIds))] [field: SerializeField]
        public string AchievementId { get; set; }
    
        [field: SerializeField] public List<AchievementLevelInfo> AchievementLevelInfos { get; set; }

        private const int MinLevel = 1;
        private const int MaxLevel = 1000;

        [Range(MinLevel, MaxLevel)] public int maxLevel = MinLevel;
        [Header("Blackout achievements are blacked out in the achievement menu until they are unlocked.")]
        public bool blackout;
        [Header("Hide title, description, and icon at level 0.")] 
        public bool hideInfoAtLevel0;
        [Header("Secret achievements are not shown in the achievement menu until they are unlocked.")] 
        public bool secret;
        public bool HasLevels => maxLevel > 1;
        

        public bool isSteamAchievement;

        /// <summary>
        /// Dropdown choices for AchievementId: the names of the AchievementId enum followed by the
        /// names of the DustTypeId enum.
        /// </summary>
        [UsedImplicitly]
        public static List<string> AchievementIds { get; } =
            System.Enum.GetNames(typeof(Persistence.Id.AchievementId))
                .Concat(System.Enum.GetNames(typeof(Persistence.Id.DustTypeId)))
                .ToList();

        public string GetTitle(int level)
        {
            if (hideInfoAtLevel0 && level == 0)
            {
                return "???";
            }

            // Take(level + 1) covers entries 0 through level. With titles "A", "" and "C", level 1
            // gives "A" and level 2 gives "C". If no entry in range has a title, FindLast returns
            // the default struct and the result is null.
            var levelInfos = AchievementLevelInfos.Take(level+1).ToList();
            var lastInfoWithContent = levelInfos.FindLast(info => !string.IsNullOrEmpty(info.title));
            return lastInfoWithContent.title;
        }
    
        public string GetDescription(int level)
        {
            if (hideInfoAtLevel0 && level == 0)
            {
                return "???";
            }

            // Same lookup as GetTitle, applied to descriptions, with the same null result when no
            // entry in range has one.
            var levelInfos = AchievementLevelInfos.Take(level+1).ToList();
            var lastInfoWithContent = levelInfos.FindLast(info => !string.IsNullOrEmpty(info.description));
            return lastInfoWithContent.description;
        }
        
        public Sprite GetIcon(int level)
        {
            // Callers pass Level - 1, so level 0 arrives as -1. Mathf.Max keeps at least one
            // entry, so entry 0's icon is used instead of searching an empty list.
            var levelInfos = AchievementLevelInfos.Take(Mathf.Max(1, level+1)).ToList();
            var lastInfoWithContent = levelInfos.FindLast(info => info.icon != null);
            return lastInfoWithContent.icon;
        }

        [System.Serializable]
        public struct AchievementLevelInfo
        {
            public string title;
            public string description;
            public Sprite icon;
            public int tokenReward;
        }

    }
}
