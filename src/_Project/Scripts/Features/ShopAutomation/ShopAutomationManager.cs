/*
 * Runs a repeating coroutine that, for each owned, unlocked and enabled shop bot, buys the
 * cheapest affordable upgrade in that bot's shop, one per tick. A bot counts as owned once its
 * item in the automation shop is at max level. Bot items are those keyed by a DustTypeId or the
 * AVA auto buyer. The enabled state is stored sparsely: only disabled bots have an entry, keyed by
 * the enum's string, and a missing entry means enabled. That dictionary is saved and restored, and
 * changes are broadcast so UI rows can follow them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Features.ShopAutomation
{
    public class ShopAutomationManager : MonoBehaviour, ISaveable
    {
        [SerializeField] private ShopManager shopManager;
        [SerializeField] private CurrencyManager currencyManager;
        [SerializeField] private GameStats gameStats;
        [SerializeField] private LocationManager locationManager;
        [SerializeField] private Dust.DustManager dustManager;

        private void Start()
        {
            StartCoroutine(AutoBuyRoutine());
        }

        public delegate void ShopBotEnabledStateChange(string shopIdAsString, bool enabled);

        public event ShopBotEnabledStateChange OnShopBotEnabledStateChange;
        private Dictionary<string, bool> shopBotEnabledStates = new Dictionary<string, bool>();

        /// <summary>
        /// Enabling removes the key instead of storing true, so the saved dictionary holds only
        /// disabled bots.
        /// </summary>
        public void SetShopBotEnabledState(Enum shopItemId, bool enabled)
        {
            if (enabled)
                shopBotEnabledStates.Remove(shopItemId.ToString());
            else
                shopBotEnabledStates[shopItemId.ToString()] = false;

            OnShopBotEnabledStateChange?.Invoke(shopItemId.ToString(), enabled);
        }

        public bool IsShopBotEnabled(Enum shopItemId)
        {
            // A bot with no entry counts as enabled.
            return !shopBotEnabledStates.TryGetValue(shopItemId.ToString(), out var state) || state;
        }

        private static Enum ShopBotIdToShopId(Enum shopItemId)
        {
            // The AVA auto buyer maps to the AVA shop. Every other bot id is a DustTypeId and is
            // used directly as its shop's id.
            return shopItemId.Equals(ShopAutomationShopItemId.AvaAutoBuyer)
                ? ShopId.AVAShop
                : shopItemId;
        }

        public void EnableAllShopBots()
        {
            // Events are raised only for bots that were disabled. The dictionary is cleared after
            // the loop, because clearing it inside the loop would break the enumeration.
            foreach (var (shopIdAsString, state) in shopBotEnabledStates)
                if (!state)
                    OnShopBotEnabledStateChange?.Invoke(shopIdAsString, true);
            shopBotEnabledStates.Clear();
        }

        public void DisableAllShopBots()
        {
            // Only bought bots get a disabled entry, so bots not yet owned stay enabled by
            // default.
            foreach (var shopId in GetBoughtShopBotIds())
            {
                shopBotEnabledStates[shopId.ToString()] = false;
                OnShopBotEnabledStateChange?.Invoke(shopId.ToString(), false);
            }
        }

        private IEnumerator AutoBuyRoutine()
        {
            var frequencyCopy = Frequency;
            var interval = new WaitForSeconds(frequencyCopy);

            while (true)
            {
                // The cached WaitForSeconds is rebuilt only when ShopBotSpeed has changed by more
                // than 0.0001, so each tick reuses the same instance otherwise.
                if (Math.Abs(frequencyCopy - Frequency) > 0.0001f)
                {
                    frequencyCopy = Frequency;
                    interval = new WaitForSeconds(frequencyCopy);
                }

                // While a prestige is between its two phases, ticks are skipped but the loop keeps
                // waiting.
                if (PrestigeManager.IsPrestiging)
                {
                    yield return interval;
                    continue;
                }

                var activeAutoBuyShops = GetActiveAutoBuyShopIds();
                foreach (var shopId in activeAutoBuyShops)
                {
                    var finalShopId = ShopBotIdToShopId(shopId);
                    var shop = shopManager.GetShop(finalShopId);
                    // Keeps items that are available, unlocked and affordable at their one-level
                    // price. Ordering by that price means the cheapest one is bought.
                    var items = shop.ShopItems.Values.OfType<UpgradeItem>()
                        .Where(x => x.IsAvailable)
                        .Where(x => x.GetItemPrice(1) <= currencyManager.GetCurrencyContainer(x.CurrencyId).CurrencyAmount)
                        .Where(item => item.Unlocked())
                        .Where(item =>
                        {
                            // UnlockNextDust is bought only once the location manager lists the
                            // next dust as available. The shop id is cast to DustTypeId, which
                            // relies on dust shops being keyed by their dust type.
                            if (!item.ShopItemId.Equals(DustShopItemId.UnlockNextDust)) return true;
                            var locationDustTypeId = (DustTypeId)shop.ShopId;
                            var dustType = dustManager.GetDustSOById(locationDustTypeId);
                            return locationManager.AvailableDusts.Contains(dustType.unlocksDustTypeId);
                        }) // using unlocksDustTypeId as LocationDustTypeId, but it doesn't matter, they are the same.
                        .OrderBy(x => x.GetItemPrice(1)).ToList();

                    var upgradeItem = items.FirstOrDefault();

                    if (upgradeItem != null)
                    {
                        // The price is read before Purchase, so the amount deducted is the one
                        // checked in the filter. Currency is taken only when Purchase reports
                        // success.
                        var price = upgradeItem.GetItemPrice(1);
                        if (upgradeItem.Purchase(1, () => gameStats.UpdateGameStats()))
                            currencyManager.GetCurrencyContainer(upgradeItem.CurrencyId).CurrencyAmount -= price;
                    }
                }

                yield return interval;
            }
        }

        private List<Enum> GetActiveAutoBuyShopIds()
        {
            // A bot is active only if it is owned, its target shop is unlocked and it has not been
            // disabled.
            return GetShopBotUpgradeItems().Where(x => x.IsMaxLevel).Select(item => item.ShopItemId)
                .Where(shopId => shopManager.GetShop(ShopBotIdToShopId(shopId)).Unlocked())
                .Where(IsShopBotEnabled)
                .ToList();
        }

        private List<Enum> GetBoughtShopBotIds()
        {
            return GetShopBotUpgradeItems().Where(x => x.IsMaxLevel)
                .Select(item => item.ShopItemId)
                .ToList();
        }

        private IEnumerable<UpgradeItem> GetShopBotUpgradeItems()
        {
            return shopManager.GetShop(ShopId.ShopAutomationShop).ShopItems.Select(pair => pair.Value)
                .OfType<UpgradeItem>()
                .Where(x => x.ShopItemId.GetType() == typeof(DustTypeId) ||
                            x.ShopItemId.Equals(ShopAutomationShopItemId.AvaAutoBuyer));
        }

        public bool IsShopBotId(Enum shopItemId)
        {
            return GetShopBotUpgradeItems().Any(x => x.ShopItemId.Equals(shopItemId));
        }

        public bool OwnsShopBot(Enum shopItemId)
        {
            return GetShopBotUpgradeItems().Any(x => x.ShopItemId.Equals(shopItemId) && x.IsMaxLevel);
        }
        
        /// <summary>
        /// This is the number of seconds between auto-buy ticks.
        /// </summary>
        private float Frequency => gameStats.ShopBotSpeed;

        public string GetSaveSectionId() => SaveFileSectionId.ShopAutomationManager.ToString();

        public JToken CaptureState()
        {
            return JToken.FromObject(new ShopAutomationManagerModel
            {
                ShopBotEnabledStates = shopBotEnabledStates
            });
        }

        public void RestoreState(JToken state)
        {
            // The loaded dictionary replaces the current one entirely.
            var loadedData = state.ToObject<ShopAutomationManagerModel>();
            shopBotEnabledStates = loadedData.ShopBotEnabledStates;
        }

        public struct ShopAutomationManagerModel
        {
            public Dictionary<string, bool> ShopBotEnabledStates;
        }
    }
}
