using TMPro;
using UnityEngine;

namespace _Project.Scripts.Features.DailyReward
{
    /// <summary>
    /// The daily reward menu: the Vacuum Tokens the reward gives and a Claim button, which closes
    /// the menu.
    /// </summary>
    public class DailyRewardMenuController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI tokenAmountText;

        private DailyRewardManager dailyRewardManager;

        private void Awake()
        {
            dailyRewardManager = FindObjectOfType<DailyRewardManager>();
        }

        private void OnEnable()
        {
            tokenAmountText.text = $"{dailyRewardManager.GetTokenAmount()} <sprite name=\"VacuumToken\">";
        }

        public void OnClaimButtonClicked()
        {
            dailyRewardManager.ClaimReward();
            gameObject.SetActive(false);
        }
    }
}
