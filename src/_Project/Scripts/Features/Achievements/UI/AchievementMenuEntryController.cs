/*
 * One grid cell showing an achievement's icon, progress slider, background and a marker for
 * unclaimed rewards, plus a hover panel for the same achievement. The menu calls SetAchievement
 * right after instantiating the cell, so the first OnEnable sees a null achievement and only hooks
 * the hover panel. Start then registers the achievement and currency events. OnEnable registers
 * them again on later re-enables, and OnDisable removes them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.HUD;

namespace _Project.Scripts.Features.Achievements.UI
{
    public class AchievementMenuEntryController : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Slider slider;
        [SerializeField] private HoverPanelInstantiator hoverPanelInstantiator;
        [SerializeField] private Image background;
        [SerializeField] private Sprite goldenBackground;
        [SerializeField] private Sprite normalBackground;
        [SerializeField] private GameObject tokenIcon;

        private AbstractAchievement achievement;

        private ICurrencyContainer vacuumTokenCurrencyContainer;

        private void Awake()
        {
            vacuumTokenCurrencyContainer = FindObjectOfType<CurrencyManager>().GetCurrencyContainer(Persistence.Id.CurrencyId.VacuumTokens);
        }

        private void OnEnable()
        {
            hoverPanelInstantiator.OnHoverPanelInstantiated += OnHoverPanelInstantiated;
            if (achievement == null) return;
            RegisterAchievementEvents();
        }

        private void Start()
        {
            RegisterAchievementEvents();
        }

        private void OnDisable()
        {
            // Removing a handler that was never added has no effect. This still holds when the
            // progress handler was skipped for a maxed achievement.
            achievement.OnAchievementLevelUp -= UpdateIcon;
            achievement.OnProgressChangedEvent -= OnProgressChanged;
            hoverPanelInstantiator.OnHoverPanelInstantiated -= OnHoverPanelInstantiated;
            vacuumTokenCurrencyContainer.OnCurrencyAmountChanged -= SetTokenIcon;
        }

        public void OnClicked()
        {
            if (!achievement.HasUnclaimedRewards()) return; 
            
            achievement.ClaimRewards();
            // The marker is refreshed here, and an open hover panel is told to refresh its claim
            // button, because claiming through this cell does not go through the panel.
            SetTokenIcon();

            // Update hover panel if it's instantiated.
            if (!hoverPanelInstantiator.IsPanelInstantiated())
            {
                return;
            }

            var hoverPanelController = hoverPanelInstantiator.InstantiatedPanel.
                GetComponent<AchievementHoverPanelController>();
            hoverPanelController.RewardWasClaimed();
        }

        private void RegisterAchievementEvents()
        {
            achievement.OnAchievementLevelUp += UpdateIcon;

            // A maxed achievement gets no progress updates, and its slider is set straight to 1.
            if (!achievement.IsMaxLevel)
            {
                achievement.OnProgressChangedEvent += OnProgressChanged;
            }
            OnProgressChanged(achievement.IsMaxLevel ? 1f : achievement.GetProgress());
        
            // Any change in the token amount rechecks the marker.
            vacuumTokenCurrencyContainer.OnCurrencyAmountChanged += SetTokenIcon;
            SetTokenIcon();
        }

        /// <summary>
        /// The two ignored double parameters match the currency-change event. Their defaults let
        /// other code call this method without arguments.
        /// </summary>
        private void SetTokenIcon(double _ = default,double __=default)
        {
            // The marker shows while more levels are reached than claimed, for example Level 3
            // with 2 claimed.
            tokenIcon.SetActive(achievement.Level > achievement.ClaimedLevels);
        }

        private void OnProgressChanged(float progress)
        {
            slider.value = progress;
        }

        private void OnHoverPanelInstantiated(GameObject hoverPanel)
        {
            hoverPanel.GetComponent<AchievementHoverPanelController>().SetAchievement(achievement);
        }

        private void UpdateIcon()
        {
            // Level - 1 picks the latest icon up to the previous index: Level 3 searches entries 0
            // to 2, and Level 0 still gets entry 0 through GetIcon's minimum.
            icon.sprite = achievement.AchievementSO.GetIcon(achievement.Level - 1);
            // A blackout tint is set only at level 0. Any other level shows the icon untinted, so
            // a level-up while the menu is open clears it.
            if (achievement.AchievementSO.blackout && achievement.Level == 0)
            {
                icon.color = Color.black;
            }
            else
            {
                icon.color = Color.white;
            }

            // A maxed achievement gets the golden background. Every other level gets the normal
            // one.
            background.sprite = achievement.IsMaxLevel ? goldenBackground : normalBackground;
        }

        public void SetAchievement(AbstractAchievement achievement)
        {
            this.achievement = achievement;
            UpdateIcon();
        }
    }
}
