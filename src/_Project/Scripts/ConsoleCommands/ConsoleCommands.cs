/*
 * Registers developer commands with the in-game debug console so that typed commands change the
 * running game: adding dust or currency, unlocking dust types, granting managers, boosting
 * collection, spawning chests, prestiging, and printing enum lists and upgrade price totals.
 * Instance commands are added in Start, and the static ones are marked with ConsoleMethod
 * attributes. Each handler looks up the manager it needs with FindObjectOfType when it runs, so
 * each command depends on that manager being in the loaded scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Features.Spawner.Chests;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Utils;
using IngameDebugConsole;
using UnityEngine;

namespace _Project.Scripts.ConsoleCommands
{
    public class ConsoleCommands : MonoBehaviour
    {
        private void Start()
        {
            // The generic parameters are the argument types the console parses for each command,
            // so addDust takes a dust type followed by a number.
            DebugLogConsole.AddCommand<DustTypeId, double>("addDust", "Adds dust to the player", AddDust);
            DebugLogConsole.AddCommand<CurrencyId, double>("addCurrency", "Adds some currency to the player",
                AddCurrency);
            DebugLogConsole.AddCommand<double>("addAllDust", "Adds x of all dust types", AddAllDust);
            DebugLogConsole.AddCommand<double>("addAllCurrency", "Adds x of all currency types", AddAllCurrency);
            DebugLogConsole.AddCommand("unlockAllDust", "Unlocks all dust types", UnlockAllDust);
            DebugLogConsole.AddCommand("gameInfo", "Prints game info", GameInfo);
            DebugLogConsole.AddCommand<ManagerType, int>("freeManagers", "Add Free Managers", FreeManagers);
            DebugLogConsole.AddCommand<float>("boost", "Boost dust collection by x. E.g. boost 3", BoostDust);
            DebugLogConsole.AddCommand("forceError", "Force an error", ForceError);
            DebugLogConsole.AddCommand<string>("spawn", "Spawn an item", Spawn);
        }

        private void Spawn(string spawnable)
        {
            // A name other than these two matches no case, so nothing spawns and no error is
            // reported.
            switch (spawnable)
            {
                case "chest":
                    FindObjectOfType<ChestSpawner>().SpawnSpawnable(ChestId.Common);
                    break;
                case "goldenchest":
                    FindObjectOfType<ChestSpawner>().SpawnSpawnable(ChestId.Golden);
                    break;
            }
        }

        private void ForceError()
        {
            throw new Exception("Forced error");
        }

        private void BoostDust(float value)
        {
            // A value of 250000 is stored as 100000 and -2 as 0; the stats are then recomputed
            // with the new boost.
            value = Mathf.Clamp(value, 0, 100000);
            var gameStats = FindObjectOfType<GameStats>();
            gameStats.PlayTestBoost = value;
            gameStats.UpdateGameStats();
        }

        private void FreeManagers(ManagerType managerType, int amount)
        {
            FindObjectOfType<ManagersManager>().AddFreeManagers(managerType, amount);
        }

        private void AddDust(DustTypeId dustTypeId, double amount)
        {
            // Adds directly to the lumps stored on the dust asset, so a negative amount subtracts.
            FindObjectOfType<DustManager>().GetDustSOById(dustTypeId).StoredLumps += amount;
        }

        private void AddCurrency(CurrencyId currencyId, double amount)
        {
            FindObjectOfType<CurrencyManager>().GetCurrencyContainer(currencyId).CurrencyAmount += amount;
        }

        private void AddAllDust(double amount)
        {
            // Iterates AllDustTypesOrdered, whereas UnlockAllDust iterates
            // AllDustTypesOrderedInGame.
            foreach (DustTypeId dustTypeId in DustManager.AllDustTypesOrdered) AddDust(dustTypeId, amount);
        }

        private void AddAllCurrency(double amount)
        {
            // Iterates every value of the CurrencyId enum, so a newly added currency is included
            // without changing this command.
            foreach (var currenyId in Enum.GetValues(typeof(CurrencyId)).Cast<CurrencyId>())
                AddCurrency(currenyId, amount);
        }

        private void UnlockAllDust()
        {
            var shopManager = FindObjectOfType<ShopManager>();
            var dustManager = FindObjectOfType<DustManager>();
            foreach (DustTypeId dustTypeId in DustManager.AllDustTypesOrderedInGame)
            {
                // Types without an unlock-next-dust item (the last) have no item to mark bought,
                // but are unlocked too.
                var item = shopManager.GetShop(dustTypeId).GetUpgradeItem(DustShopItemId.UnlockNextDust);
                if (item != null)
                    item.Level = 1;
                dustManager.GetDustSOById(dustTypeId).unlocked = true;
            }
        }

        [ConsoleMethod("currencies", "Lists all currencies")]
        public static void ListCurrencies()
        {
            // Prints the enum names, which are the values the currency argument of addCurrency is
            // given as.
            Debug.Log(string.Join(", ", Enum.GetNames(typeof(CurrencyId))));
        }

        [ConsoleMethod("dusts", "Lists all dusts")]
        public static void ListDusts()
        {
            Debug.Log(string.Join(", ", Enum.GetNames(typeof(DustTypeId))));
        }

        [ConsoleMethod("Prestige", "Prestige the player.")]
        public static void ConsolePrestige()
        {
            FindObjectOfType<PrestigeManager>().TriggerPrestige();
        }

        private void GameInfo()
        {
            VacuumTokensNeededForMax();
        }

        private static void VacuumTokensNeededForMax()
        {
            var shopManager = FindObjectOfType<ShopManager>();
            var pricesPerDust = new Dictionary<Enum, double>();
            // For each shop, sums GetItemPrice(GetMaxLevel) over its upgrade items that cost
            // vacuum tokens, keyed by the shop's enum.
            foreach ((Enum type, Shop shop) in shopManager.Shops)
            {
                foreach (var item in shop.ShopItems.Select(pair => pair.Value)
                             .Where(item => item.IsType<UpgradeItem>()).Cast<UpgradeItem>().Where(
                                 item => item.CurrencyId.Equals(CurrencyId.VacuumTokens)))
                {
                    var currentLevel = item.Level;
                    // The level is set to 0 for the price call and restored straight after, so the
                    // figure does not depend on how far the player has upgraded.
                    item.Level = 0;
                    // For a shop's first item TryGetValue leaves sum at 0, so that item's price
                    // starts the shop total.
                    pricesPerDust.TryGetValue(type, out var sum);
                    pricesPerDust[type] = sum + item.GetItemPrice(item.GetMaxLevel);
                    item.Level = currentLevel;
                }
            }
            // Logs the grand total across all shops first, then one line per shop.
            Log.Debug($"Vacuum tokens needed for max: {pricesPerDust.Sum(pair => pair.Value)}");

            foreach ((Enum type, double value) in pricesPerDust)
            {
                Log.Debug($"{type}: {value}");
            }
        }
    }
}
