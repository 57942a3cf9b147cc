/*
 * Tracks an achievement's reached Level and its ClaimedLevels, raises per-instance and static
 * events when either the level or the progress changes, and pays out vacuum tokens for levels
 * reached but not yet claimed. Subclasses change Level and then call AchievementUnlocked or
 * InvokeProgressChange. ClaimRewards sums the per-level token rewards from AchievementSO and then
 * moves ClaimedLevels up to Level. State is saved as a BaseAchievementModel under a section id
 * built from the achievement id, and AbstractAchievementDataExtensible lets subclasses add their
 * own fields to that model. Start must run before ClaimRewards, because Start looks up the token
 * container.
 */
using System;
using _Project.Scripts.Features.Achievements.Scriptable;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.HUD.Notifications;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Features.Achievements
{
    public abstract class AbstractAchievement : MonoBehaviour, ISaveable
    {
        public abstract void OnLoad();

        /// <summary>
        /// Assigned in Start from the scene's CurrencyManager and used by ClaimRewards to credit
        /// tokens.
        /// </summary>
        private ICurrencyContainer vacuumTokenCurrencyContainer;

        [field: SerializeField] public AchievementSO AchievementSO { get; set; }

        /// <summary>
        /// The static events fire for every instance, so one listener hears level-ups, progress and
        /// claims from all achievements.
        /// </summary>
        public static event AchievementLevelUp OnAnyAchievementLevelUp;
        public static event AchievementProgressChanged OnAnyAchievementProgressChanged;
        public static event AchievementRewardsClaimed OnAnyAchievementRewardsClaimed;
        public event Action OnAchievementLevelUp;
        public event Action<float> OnProgressChangedEvent;

        public int Level { get; protected set; } = 0;

        public int ClaimedLevels { get; protected set; }

        public int MaxLevel => AchievementSO.maxLevel;

        public bool IsMaxLevel => Level >= MaxLevel;

        /// <summary>
        /// Reached levels above ClaimedLevels are owed rewards, e.g. Level 4 with ClaimedLevels 2
        /// gives true.
        /// </summary>
        public bool HasUnclaimedRewards() => Level > ClaimedLevels;

        public delegate void AchievementLevelUp(AbstractAchievement achievement, int level);

        public delegate void AchievementProgressChanged(AbstractAchievement achievement, float progress);

        public delegate void AchievementRewardsClaimed(AbstractAchievement achievement);

        /// <summary>
        /// The default of -1 means "report the current Level"; any other value is passed to the
        /// static event in place of Level. The progress events fire after both level-up events.
        /// </summary>
        protected void AchievementUnlocked(int level = -1)
        {
            OnAchievementLevelUp?.Invoke();
            OnAnyAchievementLevelUp?.Invoke(this, level == -1 ? Level : level);
            InvokeProgressChange();
        }

        protected void InvokeProgressChange()
        {
            OnProgressChangedEvent?.Invoke(GetProgress());
            OnAnyAchievementProgressChanged?.Invoke(this, GetProgress());
        }

        protected virtual void Start()
        {
            vacuumTokenCurrencyContainer = FindObjectOfType<Shops.Currencies.CurrencyManager>()
                .GetCurrencyContainer(CurrencyId.VacuumTokens);
        }

        public void ClaimRewards()
        {
            // The reward is read before ClaimedLevels moves, because GetUnclaimedTokenCount
            // depends on the gap between Level and ClaimedLevels.
            var tokenReward = GetUnclaimedTokenCount();

            ClaimedLevels = Level;
            vacuumTokenCurrencyContainer.CurrencyAmount += tokenReward;

            OnAnyAchievementRewardsClaimed?.Invoke(this);

            // A claim with nothing owed still adds 0 and still publishes, and because only counts
            // above 1 get the "s", 0 reads as "0 Vacuum Token".
            NotificationManager.PublishNotification(
                $"You claimed {tokenReward} Vacuum Token{(tokenReward > 1 ? "s" : "")} <sprite name=\"VacuumToken\">",
                3f);
        }

        /// <summary>
        /// Returns the next token reward for the next level
        /// </summary>
        public int NextTokenReward() => AchievementSO.AchievementLevelInfos[Level].tokenReward;

        /// <summary>
        /// Returns the token reward for all unclaimed levels
        /// </summary>
        public int GetUnclaimedTokenCount()
        {
            // AchievementLevelInfos is indexed from 0, so with ClaimedLevels 2 and Level 5 the
            // loop adds entries 2, 3 and 4.
            var unclaimedLevels = Level - ClaimedLevels;

            var tokenReward = 0;

            for (var i = 0; i < unclaimedLevels; i++)
            {
                tokenReward += AchievementSO.AchievementLevelInfos[ClaimedLevels + i].tokenReward;
            }

            return tokenReward;
        }

        /// <summary>
        /// The float cast avoids integer division, e.g. Level 3 of MaxLevel 10 gives 0.3.
        /// </summary>
        public virtual float GetProgress() => (float) Level / MaxLevel;

        public string GetSaveSectionId() => SaveFileSectionId.Achievements + "." + AchievementSO.AchievementId;

        public virtual JToken CaptureState()
        {
            return JToken.FromObject(new BaseAchievementModel()
            {
                Level = Level,
                ClaimedLevels = ClaimedLevels
            });
        }

        /// <summary>
        /// If the token converts to null, Level and ClaimedLevels keep their current values.
        /// </summary>
        public virtual void RestoreState(JToken state)
        {
            var achievement = state.ToObject<BaseAchievementModel>();

            if (achievement == null) return;

            Level = achievement.Level;
            ClaimedLevels = achievement.ClaimedLevels;
        }
    }

    /// <summary>
    /// The saved model is the subclass type TModel. On capture, the subclass fills its own fields
    /// and the base fields are written over them. On restore, the base fields are set first, and
    /// then SetExtendedModelData receives the whole model.
    /// </summary>
    public abstract class AbstractAchievementDataExtensible<TModel> : AbstractAchievement
        where TModel : BaseAchievementModel, new()
    {
        public override JToken CaptureState()
        {
            var model = GetExtendedModelData();

            model.Level = Level;
            model.ClaimedLevels = ClaimedLevels;

            return JToken.FromObject(model);
        }

        public override void RestoreState(JToken model)
        {
            var achievement = model.ToObject<TModel>();

            if (achievement == null) return;

            Level = achievement.Level;
            ClaimedLevels = achievement.ClaimedLevels;

            SetExtendedModelData(achievement);
        }

        public abstract override void OnLoad();
        public abstract void SetExtendedModelData(TModel model);
        public abstract TModel GetExtendedModelData();
    }

    /// <summary>
    /// Newtonsoft serializes these public fields, so their names become the JSON keys in the save
    /// section.
    /// </summary>
    public class BaseAchievementModel
    {
        public int Level;
        public int ClaimedLevels;
    }
}
