/*
 * Counts the distinct dust types the player has unlocked and sets the achievement level to that
 * count, with one level per dust type in the game. Start builds the level infos from DustManager's
 * dust list. OnLoad subscribes to unlock events and replays every dust type already unlocked
 * through the same handler. The list of unlocked ids is persisted through DustUnlockedModel, and
 * OnDestroy resets the shared level data on the scriptable object.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Achievements.Scriptable;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Utils;
using Newtonsoft.Json;

namespace _Project.Scripts.Features.Achievements.Implementations
{
    public class DustUnlockedAchievement : AbstractAchievementDataExtensible<DustUnlockedModel>
    {
        /// <summary>
        /// Distinct ids seen so far; its count is the level. The whole list is replaced when saved
        /// data is applied through SetExtendedModelData.
        /// </summary>
        private List<DustTypeId> unlockedDustTypes = new List<DustTypeId>();

        protected override void Start()
        {
            base.Start();
            // One level per dust type, in DustManager's order, each worth 5 tokens.
            AchievementSO.AchievementLevelInfos = FindObjectOfType<DustManager>()
                .DustTypesInGame
                .Select(dustType => new AchievementSO.AchievementLevelInfo
                {
                    title = "Unlock Dust!",
                    description = $"Purchase {dustType.Name} to unlock this achievement.",
                    icon = dustType.icon,
                    tokenReward = 5,
                }).ToList();
            AchievementSO.maxLevel = AchievementSO.AchievementLevelInfos.Count;
        }

        private void OnDestroy()
        {
            // Clear static to prevent retaining data between engine sessions since static data persists in case of them
            AchievementSO.AchievementLevelInfos = new List<AchievementSO.AchievementLevelInfo>();
            AchievementSO.maxLevel = 1;
            DustManager.OnDustUnlocked -= OnDustUnlocked;
        }

        public override void OnLoad()
        {
            DustManager.OnDustUnlocked += OnDustUnlocked;
            var unlocked = FindObjectOfType<DustManager>()
                .DustTypesInGame
                .Where(dustType => dustType.unlocked);
            // Replaying unlocked dust through the handler skips ids already in the saved list,
            // while dust unlocked since then still raises the level.
            foreach (var dustType in unlocked)
            {
                OnDustUnlocked(dustType);
            }
        }

        private void OnDustUnlocked(DustSO dustSO)
        {
            // Duplicates are ignored, so each dust type counts once whether it arrives from the
            // replay or from the event.
            if (unlockedDustTypes.Contains(dustSO.dustTypeId))
            {
                return;
            }

            unlockedDustTypes.Add(dustSO.dustTypeId);
            // Level is assigned from the count rather than incremented, so it always equals the
            // number of distinct ids.
            Level = unlockedDustTypes.Count;

            // Dust Unlocked achievement at level 1 is free
            if (Level <= 1)
            {
                return;
            }

            // For example, the second distinct dust type sets Level 2 and calls
            // AchievementUnlocked(2).
            AchievementUnlocked(Level);
        }

        public override void SetExtendedModelData(DustUnlockedModel model)
        {
            // Keeps a reference to the model's own list, so later additions go into that list.
            // Level follows its count.
            unlockedDustTypes = model.UnlockedDustTypes;
            Level = unlockedDustTypes.Count;
        }

        public override DustUnlockedModel GetExtendedModelData()
        {
            return new DustUnlockedModel() { UnlockedDustTypes = unlockedDustTypes};
        }
    }

    public class DustUnlockedModel : BaseAchievementModel
    {
        /// <summary>
        /// Each id in the list is written and read through SafeStringEnumConverter.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(SafeStringEnumConverter))]
        public List<DustTypeId> UnlockedDustTypes = new List<DustTypeId>();
    }
}
