/*
 * Shop card for one vacuum token pack: its title shows the pack's token amount, and its button
 * passes the serialized shop item id to whoever subscribed to ButtonClickedDelegate.
 */
using System;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Manager.IGP;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus.InGamePurchases.IGPShop
{
    public class VacuumTokenCard : MonoBehaviour
    {
        [SerializeField] private IGPShopItemId shopItemId;

        public Action<IGPShopItemId> ButtonClickedDelegate;

        private string Title
        {
            get
            {
                // An id missing from the amounts table gives "? Vacuum Tokens"; an id mapped to
                // 500 gives "500 Vacuum Tokens".
                string amountText = IGPShopManager.VacuumTokenPackAmounts.TryGetValue(shopItemId, out int amount)
                    ? amount.ToString()
                    : "?";
                return $"{amountText} Vacuum Tokens";
            }
        }

        public void OnButtonClickedHandler()
        {
            ButtonClickedDelegate?.Invoke(shopItemId);
        }

        private void Awake()
        {
            transform.Find("Title").GetComponent<TextMeshProUGUI>().text = Title;
        }
    }
}
