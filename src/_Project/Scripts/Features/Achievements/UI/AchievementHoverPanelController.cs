/*
 * Shows one achievement's title, description, level text, progress slider and claim button.
 * SetAchievement stores the achievement, draws everything and subscribes to its level-up and
 * progress events. OnDisable reads the stored achievement to unsubscribe, so SetAchievement must
 * have run before the panel is disabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Features.Achievements.UI
{
    public class AchievementHoverPanelController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private TextMeshProUGUI levelInfo;
        [SerializeField] private Slider slider;
        [SerializeField] private TextMeshProUGUI claimText;
        [SerializeField] private Button claimButton;
        
        private AbstractAchievement achievement;

        public void SetAchievement(AbstractAchievement achievement)
        {
            this.achievement = achievement;
            UpdateMeta();
            achievement.OnAchievementLevelUp += UpdateMeta;
            achievement.OnProgressChangedEvent += OnProgressChanged;
        }

        private void OnDisable()
        {
            achievement.OnAchievementLevelUp -= UpdateMeta;
            achievement.OnProgressChangedEvent -= OnProgressChanged;
        }

        private void UpdateMeta()
        {
            title.text = achievement.AchievementSO.GetTitle(achievement.Level);
            description.text = achievement.AchievementSO.GetDescription(achievement.Level);
            // The order of checks matters. A maxed achievement reads "Completed!" even when it has
            // levels. Otherwise multi-level achievements show text like "Level 2/5", and
            // single-level ones show "Not Unlocked".
            if (achievement.IsMaxLevel)
            {
                levelInfo.text = "Completed!";
            }
            else if (achievement.AchievementSO.HasLevels)
            {
                levelInfo.text = $"Level {achievement.Level}/{achievement.MaxLevel}";
            }
            else
            {
                levelInfo.text = "Not Unlocked";
            }
            slider.value = achievement.GetProgress();

            SetClaimButtonMeta();
        }

        public void OnClaimButtonClicked()
        {
            // After claiming, only the button and its text are refreshed. Title, level text and
            // slider stay as they are.
            achievement.ClaimRewards();
            SetClaimButtonMeta();
        }

        /// <summary>
        /// Called by the menu entry after it claims rewards itself, so this panel's button matches
        /// the new state.
        /// </summary>
        public void RewardWasClaimed()
        {
            SetClaimButtonMeta();
        }

        private void SetClaimButtonMeta()
        {
            claimButton.interactable = achievement.HasUnclaimedRewards();
            // With unclaimed rewards the text reads like "Claim 1 Vacuum Token" or "Claim 3 Vacuum
            // Tokens". Otherwise it shows the next reward when the level is 0 or below max, and
            // "Reward Claimed" at max level.
            claimText.text = achievement.HasUnclaimedRewards() 
                ? $"Claim {achievement.GetUnclaimedTokenCount()} Vacuum Token{(achievement.GetUnclaimedTokenCount() > 1 ? "s" : "")} <sprite name=\"VacuumToken\">" 
                : achievement.Level == 0 || !achievement.IsMaxLevel ? $"Reward: {achievement.NextTokenReward()} <sprite name=\"VacuumToken\">" : "Reward Claimed";
        }

        private void OnProgressChanged(float progress)
        {
            slider.value = progress;
        }
    }
}
