/*
 * Drives one pack card in the shop. The buy button asks the scene's IGPShopManager to start a
 * purchase. The check button reruns the manager's purchase check as a coroutine and then refreshes
 * the buttons. Whenever the card is enabled, an owned pack shows as owned and both buttons are
 * disabled.
 */
using System.Collections;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts.HUD.Notifications;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.Shops.Manager.IGP
{
    public class IGPPackCardController : MonoBehaviour
    {
        [SerializeField] private IGPShopItemId packId;
        
        [SerializeField] private Button buyButton;
        [SerializeField] private Button checkButton;

        private IGPShopManager igpShopManager;

        private void Awake()
        {
            // An IGPShopManager must already be in the scene when this card wakes, since every
            // other method dereferences this field.
            igpShopManager = FindObjectOfType<IGPShopManager>();
        }

        private void OnEnable()
        {
            SetButtonState();
        }

        private void SetButtonState()
        {
            // Only the two vacuum packs can count as owned, so any other packId always leaves both
            // buttons enabled.
            bool shouldDisable = (packId == IGPShopItemId.VacuumEnthusiast && igpShopManager.HasEnthusiastPack) ||
                                 (packId == IGPShopItemId.VacuumExpert && igpShopManager.HasExpertPack);
            
            buyButton.interactable = !shouldDisable;
            buyButton.GetComponentInChildren<TextMeshProUGUI>().text = shouldDisable
                ? "Owned <sprite name=\"HeartIcon\">"
                : $"Buy";
            checkButton.interactable = !shouldDisable;
        }

        public void OnBuyButtonClicked()
        {
            igpShopManager.InitiateDlcPurchase(packId);
        }

        public void OnCheckButtonClicked()
        {
            if (!SteamManager.Initialized)
            {
                NotificationManager.PublishNotification("Steam is not initialized. Please try again later.", 3f);
                return;
            }

            StartCoroutine(CheckPacks());
        }

        private IEnumerator CheckPacks()
        {
            // Stays disabled while the check runs; SetButtonState re-enables it afterwards only if
            // the pack is still unowned.
            checkButton.interactable = false;
            yield return igpShopManager.CheckDlcPurchases();
            SetButtonState();
        }
        
        private void OnValidate()
        {
            // Runs in the editor and keeps packId limited to the two packs this card can evaluate,
            // falling back to Undefined.
            if (packId != IGPShopItemId.VacuumEnthusiast && packId != IGPShopItemId.VacuumExpert)
            {
                packId = IGPShopItemId.Undefined;
            }
        }
    }
}
