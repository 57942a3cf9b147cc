/*
 * Fills the vacuum shop at Start with one VacuumShopCard per vacuum shop item, each given its id,
 * required dust, UpgradeItem and canvas prefab, then adds a single future card after them.
 */
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Manager;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus.VacuumShop
{
    public class VacuumShopController : MonoBehaviour
    {
        public GameObject content;
        public GameObject cardPrefab;
        public GameObject futureCardPrefab;
        
        void Start()
        {
            var shopManager = FindObjectOfType<ShopManager>();
            var vacuumManager = FindObjectOfType<VacuumManager>();
            var vacuumShop = shopManager.GetShop(Persistence.Id.ShopId.VacuumShop);

            foreach (var (key, shopItem) in vacuumShop.ShopItems)
            {
                // Every key in this shop must be a VacuumId, or the unboxing cast throws.
                var vacuumShopItemId = (Persistence.Id.VacuumId) key;
                var requiredDustTypeId = vacuumManager.GetVacuumById(vacuumShopItemId).requiredDustIdToBuy;

                var go = Instantiate(cardPrefab, transform, false);
                // Cards are made under this transform and then moved into content with
                // worldPositionStays false, keeping their local layout.
                go.transform.SetParent(content.transform, false);
                
                var card = go.GetComponent<VacuumShopCard>();
                card.PopulateCard(
                    vacuumShopItemId, 
                    requiredDustTypeId, 
                    shopItem as UpgradeItem, vacuumManager.Vacuums.Find(vacuumSO => vacuumSO.id == vacuumShopItemId).canvasPrefab);
            }

            var futureCard = Instantiate(futureCardPrefab, transform, false);
            futureCard.transform.SetParent(content.transform, false);
        }
    }
}
