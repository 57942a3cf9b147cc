/*
 * Shows tutorial popups one at a time, fed from two sources. A list of conditional steps is polled
 * every second once a save has loaded, and one-off steps are raised directly by purchase,
 * currency, chest and prestige events. Each shown step replaces any popup in the holder, is
 * announced through OnTutorialStepCompleted and is removed from the list. List steps whose
 * Outdated check passes are dropped without being shown. The token and chest listeners are
 * attached only while the player has none yet, and each detaches itself after firing once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.OfflineRewards;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Statistics;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.Features.Tutorial
{
    public class TutorialManager : MonoBehaviour, IPrestigeable
    {
        [SerializeField] private GameObject holder;
        [SerializeField] private GameObject prefab;
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;
        [SerializeField] private ShopManager shopManager;
        [SerializeField] private DustManager dustManager;
        [SerializeField] private CurrencyManager currencyManager;
        [SerializeField] private ChestManager chestManager;
        /// <summary>
        /// Raised when a step is displayed, not when the player dismisses it. It fires for
        /// event-driven steps too.
        /// </summary>
        public delegate void TutorialStepCompleted(TutorialStep tutorialStep);
        public event TutorialStepCompleted OnTutorialStepCompleted;
        
        /// <summary>
        /// Built once in Awake and only shrinks. Its order is the priority order, since OnSecond
        /// shows the first step that can trigger.
        /// </summary>
        private List<TutorialStep> tutorialSteps;
        

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, this is true after any prestige. Before the
        /// first prestige it is true only when more than one vacuum shop item is at max level: two
        /// max-level vacuums give true, one gives false.
        /// </summary>
        public bool InitialTutorialCompleted => globalStatisticsManager.Prestiges <= 0 && shopManager.GetShop(ShopId.VacuumShop).ShopItems.Count(pair => ((UpgradeItem)pair.Value).IsMaxLevel) > 1 || globalStatisticsManager.Prestiges > 0;

        /// <summary>
        /// Polling is hooked to the load event, so step conditions read loaded statistics rather
        /// than defaults.
        /// </summary>
        private void Awake()
        {
            tutorialSteps = CreateSteps();
            SaveManager.OnLoadEvent += OnLoadEvent;
        }

        private void Start()
        {
            ShopItem.OnItemPurchased += OnItemPurchased;
        }

        /// <summary>
        /// Runs on each load. The token listener is attached only if no vacuum tokens are recorded
        /// yet, and the chest listener only if the per-chest collected counts sum to zero.
        /// </summary>
        private void OnLoadEvent()
        {
            if (globalStatisticsManager.VacuumTokens <= 0)
            {
                currencyManager.GetCurrencyContainer(CurrencyId.VacuumTokens).OnCurrencyAmountChanged += OnVacuumTokensAmountChanged;
            }
            
            if (globalStatisticsManager.CollectedChests.Sum(pair => pair.Value) <= 0)
            {
                chestManager.OnChestCollected += OnChestCollected;
            }

            GameTimeTracker.OnSecond += OnSecond;
        }

        /// <summary>
        /// Removing a handler that was never attached is a no-op for C# events, so it does not
        /// matter which listeners OnLoadEvent attached.
        /// </summary>
        private void OnDestroy()
        {
            GameTimeTracker.OnSecond -= OnSecond;
            SaveManager.OnLoadEvent -= OnLoadEvent;
            ShopItem.OnItemPurchased -= OnItemPurchased;
            currencyManager.GetCurrencyContainer(CurrencyId.VacuumTokens).OnCurrencyAmountChanged -= OnVacuumTokensAmountChanged;
            chestManager.OnChestCollected -= OnChestCollected;
        }

        /// <summary>
        /// Steps without an Outdated check are never dropped here. Outdated steps are removed
        /// before the trigger check, so a step that is both outdated and triggerable is not shown.
        /// </summary>
        private void OnSecond()
        {
            tutorialSteps.RemoveAll(x => x.Outdated != null && x.Outdated());
            
            TutorialStep firstStep = tutorialSteps.FirstOrDefault(tutorialStep => tutorialStep.CanTrigger());

            // FirstOrDefault yields default(TutorialStep) when no step can trigger, and this
            // comparison detects that case.
            if (firstStep.Equals(default(TutorialStep)))
            {
                return;
            }

            ShowStep(firstStep);
        }

        private void RemoveStep()
        {
            if (holder.transform.childCount <= 0)
            {
                return;
            }
            
            holder.transform.DestroyAllChildren();
        }

        /// <summary>
        /// The order is: clear the old popup, build the new one, announce it, then remove it from
        /// the list. For event-driven steps that were never in the list, the removal finds nothing.
        /// </summary>
        private void ShowStep(TutorialStep tutorialStep)
        {
            RemoveStep();
            
            GameObject tutorialPopup = Instantiate(prefab, holder.transform);
            
            TutorialNotificationController notificationController = tutorialPopup.GetComponent<TutorialNotificationController>();
            notificationController.SetContent(tutorialStep);
            
            OnTutorialStepCompleted?.Invoke(tutorialStep);
            
            tutorialSteps.Remove(tutorialStep);
        }

        private List<TutorialStep> CreateSteps()
        {
            List<TutorialStep> tutorialSteps = new List<TutorialStep>();
            
            
            
            // Can trigger only in the first 10 s after game start and is dropped after 15 s.
            // Between 10 and 15 s it neither shows nor is removed, and if the first window passes
            // unseen it is gone.
            tutorialSteps.Add(new TutorialStep()
            {
                Title = "Welcome! <sprite name=\"HeartIcon\">",
                Description = "Do you see the many grey dots on the floor? Those are dust particles <sprite name=\"CommonDustParticleFontIcon\">. Vacuum them and use the dust to purchase upgrades!",
                CanTrigger = () => DateTime.UtcNow - GameTimeTracker.GameStartTime < TimeSpan.FromSeconds(10),
                Outdated = () => DateTime.UtcNow - GameTimeTracker.GameStartTime > TimeSpan.FromSeconds(15)
            });
            
            
            
            
            //First dust click
            tutorialSteps.Add(new TutorialStep()
            {
                Title = "Getting the Hang of It!",
                Description = "You have collected enough dust to purchase an upgrade! Click on the red shopping basket in the bottom menu to see what you can buy!",
                CanTrigger = () => globalStatisticsManager.DustStatistics[DustTypeId.CommonDust].DustLumpsCollected >= 2,
                Outdated = () => globalStatisticsManager.DustStatistics[DustTypeId.CommonDust].DustLumpsCollected >= 4,
            });

            //First collected money
            tutorialSteps.Add(new TutorialStep()
            {
                Title = "New Tools!",
                Description = "Maybe it is time to buy a new vacuum cleaner? Click on the red vacuum in the bottom menu to buy one!",
                CanTrigger = () => globalStatisticsManager.MoneyEarned >= 1,
                Outdated = () => globalStatisticsManager.Prestiges > 0 || shopManager.GetShop(ShopId.VacuumShop).ShopItems.Values.Count(shopItem => shopItem.Level > 0) > 1
            });
            
            
            
            
            // Supporter shop
            tutorialSteps.Add(new TutorialStep()
            {
                Title = "Having Fun? <sprite name=\"HeartIcon\">",
                Description = "If you are enjoying the game, please take a look at the supporter shop! Find it in the top right corner below the Gear <sprite name=\"HeartIcon\">",
                CanTrigger = () => GameTimeTracker.InGameTimeMinutes == 10,
                Outdated = () => GameTimeTracker.InGameTimeMinutes > 10,
                Gold = true
            });

            //Unlocked dirt
            tutorialSteps.Add(new TutorialStep()
            {
                Title = "You Unlocked Dirt!",
                Description = "Start collecting dirt <sprite name=\"DirtParticleFontIcon\">! You can upgrade it in the dust shop. You can also buy the next vacuum cleaner!",
                CanTrigger = () => dustManager.GetDustSOById(DustTypeId.Dirt).unlocked && globalStatisticsManager.DustStatistics[DustTypeId.Dirt].DustLumpsCollected == 0,
                Outdated = () => globalStatisticsManager.DustStatistics[DustTypeId.Dirt].DustLumpsCollected > 0
            });
            
            return tutorialSteps;
        }
        

        /// <summary>
        /// Specific items are handled first. A case that shows a step returns, skipping the general
        /// checks below; a case that reaches break falls through to them. An AVA or Prestige
        /// purchase is also a dust shop item, so it can still trigger the common-dust steps.
        /// </summary>
        private void OnItemPurchased(Enum id, ShopItem item, int levels)
        {
            switch (id)
            {
                case DustShopItemId.AVA:
                {
                    // Sums AVA levels across every shop keyed by a dust type. A total of exactly 1
                    // before any prestige means this is the very first AVA bought.
                    if (globalStatisticsManager.Prestiges == 0 && shopManager.Shops.Where(pair => pair.Key.IsType<DustTypeId>()).SelectMany(pair => pair.Value.ShopItems.Values).Where(shopItem => shopItem.IsID(DustShopItemId.AVA)).Sum(shopItem =>  shopItem.Level) == 1)
                    {
                        ShowStep(new TutorialStep()
                        {
                            Title = "An AVA!",
                            Description = "An AVA is an Autonomous Vacuuming Assistant. It will help you collect dust automatically. You can upgrade it by clicking the AVA button in the bottom menu!"
                        });
                        return;
                    }
                    
                    break;
                }
                case DustShopItemId.Prestige:
                {
                    if (globalStatisticsManager.Prestiges == 0)
                    {
                        ShowStep(new TutorialStep()
                        {
                            Title = "The Gravity Well!",
                            Description = "You just unlocked the Gravity Well! Open it in the bottom menu to see what it does!"
                        });
                        return;
                    }
                    
                    break;
                }
                // Locations and Managers have no prestige or first-time check, so they show on
                // every purchase of those items.
                case PrestigeShopItemId.Locations:
                {
                    ShowStep(new TutorialStep()
                    {
                        Title = "Locations!",
                        Description = "You just unlocked locations! Take your adventure to new places and collect dust you have never seen before!"
                    });
                    return;
                }
                case PrestigeShopItemId.Managers:
                {
                    ShowStep(new TutorialStep()
                    {
                        Title = "Managers!",
                        Description = "You just unlocked managers! Managers can collect dust, boost spawn rates, earn you money, and more! Click on the school icon to get started!"
                    });
                    return;
                }
            }

            // Sums every item level in the common dust shop after the purchase. A total of 1 shows
            // the first hint and a total of 3 the selling hint. A purchase that jumps from 2 to 5
            // levels shows neither.
            if (id.IsType<DustShopItemId>() && globalStatisticsManager.Prestiges == 0)
            {
                int commonDustLevel = shopManager.GetShop(DustTypeId.CommonDust).ShopItems.Values.Sum(shopItem => shopItem.Level);
                
                if (commonDustLevel == 1)
                {
                    ShowStep(new TutorialStep()
                    {
                        Title = "Keep Upgrading!",
                        Description = "Nice! Upgrade your dust a few more times before we move on!"
                    });
                }
                else if (commonDustLevel == 3)
                {
                    ShowStep(new TutorialStep()
                    {
                        Title = "Start Earning Money! <sprite name=\"MoneySimple\">",
                        Description = "Dust can be sold for money <sprite name=\"MoneySimple\">. Money is used to buy new vacuum cleaners and other upgrades later on. Click on the red truck in the bottom menu to sell some!"
                    });
                }
            }

            if (id.IsType<VacuumId>() && globalStatisticsManager.Prestiges == 0)
            {
                // Counts vacuum items at max level; exactly 2 shows the hint.
                int equipped = shopManager.GetShop(ShopId.VacuumShop).ShopItems.Count(pair => ((UpgradeItem)pair.Value).IsMaxLevel);
                

                if (equipped == 2)
                {
                    ShowStep(new TutorialStep()
                    {
                        Title = "Learning the ropes!",
                        Description = "Keep upgrading your dust and vacuum cleaner. As you play new features will unlock!"
                    });
                }
            }
        }
        
        
        /// <summary>
        /// Returns only when the change is not positive and the balance is not positive either. Any
        /// other change shows the token step once and then detaches this handler.
        /// </summary>
        private void OnVacuumTokensAmountChanged(double changedby, double amount)
        {
            if (changedby <= 0d && amount <= 0)
            {
                return;
            }
            
            ShowStep(new TutorialStep()
            {
                Title = "Golden Vacuum Tokens <sprite name=\"VacuumToken\">",
                Description = "These tokens are rare but can boost your progress a lot! They can be obtained as a daily reward, completing achievements, in the supporter shop, and more! Use them to purchase upgrades in the Golden Vacuum Shop in the top right!"
            });

            currencyManager.GetCurrencyContainer(CurrencyId.VacuumTokens).OnCurrencyAmountChanged -= OnVacuumTokensAmountChanged;
        }

        /// <summary>
        /// Shows on the first chest collected after subscription, then detaches, so it appears at
        /// most once per subscription.
        /// </summary>
        private void OnChestCollected(ChestId chestId)
        {
            ShowStep(new TutorialStep()
            {
                Title = "A Chest! <sprite name=\"CommonChest\">",
                Description = "You just collected a chest! Chests contain dust, money, and other goodies! You can open them in the chest menu in the bottom menu!"
            });
            
            chestManager.OnChestCollected -= OnChestCollected;
        }

        /// <summary>
        /// Shows only when the prestige count reads 1 at the time this is called.
        /// </summary>
        public void OnPrestige()
        {
            if (globalStatisticsManager.Prestiges == 1)
            {
                ShowStep(new TutorialStep()
                {
                    Title = "Your First Prestige!",
                    Description = "You just prestiged! Your progress has been reset, and you have received a handful of compressed dust tokens <sprite name=\"CompressedDustToken\">. You can spend them in the new shop that has opened in the bottom menu!"
                });
            }
        }
    }
}
