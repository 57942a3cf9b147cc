/*
 * Connects each VacuumTokenCard under this object to the scene's IGPShopManager, so a card click
 * starts a token purchase for that card's shop item id; another handler opens a given menu.
 */
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using _Project.Scripts.Shops.Manager.IGP;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus.InGamePurchases.IGPShop
{
    public class IGPShopController : MonoBehaviour
    {
        private IGPShopManager igpShopManager;

        private void Awake()
        {
            igpShopManager = FindObjectOfType<IGPShopManager>();

            foreach (VacuumTokenCard card in GetComponentsInChildren<VacuumTokenCard>())
            {
                // Only cards that exist and are active when Awake runs get this handler.
                card.ButtonClickedDelegate += OnVacuumTokensButtonClicked;
            }
        }

        private void OnVacuumTokensButtonClicked(IGPShopItemId shopItemId)
        {
            igpShopManager.InitiateTokenPurchase(shopItemId);
        }

        public void OnBenefitsButtonClicked(MenuSO menuSO)
        {
            FindObjectOfType<MenuManager>().OpenMenuVoid(menuSO);
        }
    }
}
