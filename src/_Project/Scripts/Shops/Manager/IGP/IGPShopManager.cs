/*
 * Tracks ownership of two DLC packs and purchases of Golden Vacuum Token packs, grants their
 * in-game rewards, and saves how much of each reward has been given so later checks only add the
 * difference. Once SteamManager reports that it is initialized, Start registers the Steam
 * callbacks for DLC installs and microtransaction authorization. Every save load re-checks DLC
 * ownership and tops up tokens for the purchases that MtxGlobalSaveManager recorded. A token
 * purchase runs InitiateTokenPurchase and InitializePurchase, which posts InitPurchase with a
 * random order id. Steam's authorization callback then leads to FinishPurchase, which posts
 * FinalizePurchase, credits the tokens, records the claim, raises OnMtxPurchaseSuccess and saves.
 * The claimed-reward dictionaries are the shared state: the grant paths write them, and
 * CaptureState and RestoreState carry them through the save file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using _Project.Scripts.Features.Managers;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.HUD.Notifications;
using _Project.Scripts.Utils;
using Duck.Http;
using Duck.Http.Service;
using JetBrains.Annotations;
using Steamworks;
using UnityEngine;

namespace _Project.Scripts.Shops.Manager.IGP
{
    /// <summary>
    /// The serialized manager references are used directly by the grant and save paths, so each one
    /// has to be assigned in the Inspector.
    /// </summary>
    public class IGPShopManager : MonoBehaviour, ISaveable
    {
        [SerializeField]
        private GameStats gameStats;

        [SerializeField]
        private CurrencyManager currencyManager;

        [SerializeField]
        private ShopManager shopManager;

        [SerializeField]
        private ManagersManager managersManager;

        /// <summary>
        /// Support DLCs
        /// https://partner.steamgames.com/doc/store/application/dlc
        /// </summary>
        [UsedImplicitly] private Callback<DlcInstalled_t>? mDlcInstalled;

        /// <summary>
        /// Sent as the "appId" field in both the InitPurchase and FinalizePurchase request bodies.
        /// </summary>
        private const string AppId = "YOUR_STEAM_APP_ID";

        [SerializeField]
        private SaveManager saveManager;

        [SerializeField]
        private MtxGlobalSaveManager mtxGlobalSaveManager;

        /// <summary>
        /// Handle MTX responses.
        /// </summary>
        [UsedImplicitly] protected Callback<MicroTxnAuthorizationResponse_t>? MMicroTxnAuthorizationResponse;

        private void Awake()
        {
            // Subscribing here means OnLoad runs on every later save load. OnDestroy removes the
            // handler so a destroyed instance is not called.
            SaveManager.OnLoadEvent += OnLoad;
        }

        /// <summary>
        /// Both callbacks are created only after the WaitUntil passes, so no DLC or
        /// microtransaction event can reach this component before Steam is initialized.
        /// </summary>
        private IEnumerator Start() // We need to defer initialization a frame to ensure SteamManager and its static reference are set up first.
        {
            yield return new WaitUntil(() => SteamManager.Initialized);

            Log.Debug("IGPShopManager.Start: Steam initialized. Enabling DLC listener.");
            // The Callback object is kept in a field so that OnDestroy can dispose it and stop the
            // handler.
            mDlcInstalled = Callback<DlcInstalled_t>.Create(OnDlcInstalled);
            Log.Debug("IGPShopManager.Start: DLC listener enabled.");

            MMicroTxnAuthorizationResponse = Callback<MicroTxnAuthorizationResponse_t>.Create(OnMicroTxnAuthorizationResponse);
        }

        private void OnDestroy()
        {
            SaveManager.OnLoadEvent -= OnLoad;
            // Disposing both callbacks and clearing the fields stops Steam events from reaching a
            // destroyed component.
            mDlcInstalled?.Dispose();
            mDlcInstalled = null;
            MMicroTxnAuthorizationResponse?.Dispose();
            MMicroTxnAuthorizationResponse = null;
        }

        private void OnLoad()
        {
            // The DLC check is a coroutine because it may have to wait for Steam. The token check
            // runs at once on whatever mtxGlobalSaveManager.Purchases holds at this moment.
            StartCoroutine(CheckDlcPurchases());
            CheckMtxPurchases();
        }

        /// <summary>
        /// Shared gate for both purchase flows. It returns false and shows a three-second
        /// notification when Steam is not initialized or the overlay is disabled. The DLC flow
        /// opens the store inside the overlay.
        /// </summary>
        private static bool SteamDlcMtxPreCheck()
        {
            if (!SteamManager.Initialized)
            {
                NotificationManager.PublishNotification("Steam is not initialized. Please try again later.", 3f);
                return false;
            }

            if (!SteamUtils.IsOverlayEnabled())
            {
                NotificationManager.PublishNotification("Steam overlay is not enabled. Please enable it and try again.", 3f);
                return false;
            }

            return true;
        }

        #region Save

        /// <summary>
        /// Shape of this component's save section. The property names become the JSON keys, so
        /// renaming one stops older saves from filling it, and it falls back to its default.
        /// </summary>
        public struct IGPModel
        {
            public bool HasEnthusiastPack { get; set; }
            public bool HasExpertPack { get; set; }
            public Dictionary<string, int> ClaimedOtEnthusiastRewards { get; set; }
            public Dictionary<string, int> ClaimedOtExpertRewards { get; set; }
            public Dictionary<string, LocalTokenEntryModel> ClaimedTokenPacks { get; set; }
        }

        public string GetSaveSectionId() => SaveFileSectionId.IGP.ToString();

        public bool IsGameInstance() => false;

        public JToken CaptureState() =>
            JToken.FromObject(
                new IGPModel
                {
                    HasEnthusiastPack = HasEnthusiastPack,
                    HasExpertPack = HasExpertPack,
                    ClaimedOtEnthusiastRewards = ClaimedOTEnthusiastRewards,
                    ClaimedOtExpertRewards = ClaimedOTExpertRewards,
                    ClaimedTokenPacks = ClaimedTokenPacks
                });

        public void RestoreState(JToken? state)
        {
            // A null state throws here because of the null-forgiving dereference. Dictionaries
            // missing from older saves become empty, so the later TryGetValue calls and indexer
            // writes work.
            var saveState = state!.ToObject<IGPModel>();
            HasEnthusiastPack = saveState.HasEnthusiastPack;
            HasExpertPack = saveState.HasExpertPack;
            ClaimedOTEnthusiastRewards = saveState.ClaimedOtEnthusiastRewards ?? new Dictionary<string, int>();
            ClaimedOTExpertRewards = saveState.ClaimedOtExpertRewards ?? new Dictionary<string, int>();
            ClaimedTokenPacks = saveState.ClaimedTokenPacks ?? new Dictionary<string, LocalTokenEntryModel>();
        }

        #endregion

        #region DLC
        
        /// <summary>
        /// The last observed install state. It is persisted so that CheckDlcPurchases can tell when
        /// ownership changed between sessions.
        /// </summary>
        public bool HasEnthusiastPack { get; private set; }
        public bool HasExpertPack { get; private set; }

        private void OnDlcInstalled(DlcInstalled_t param)
        {
            // Any DLC install event re-checks both packs. The param value is not used.
            StartCoroutine(CheckDlcPurchases());
        }

        /// <summary>
        /// Any value other than IGPShopItemId.VacuumEnthusiast opens the Expert pack's store page.
        /// </summary>
        public void InitiateDlcPurchase(IGPShopItemId vacuumEnthusiast)
        {
            Log.Debug("IGPShopManager.InitiatePurchase: " + vacuumEnthusiast);

            if (!SteamDlcMtxPreCheck())
            {
                return;
            }

            // AddToCartAndShow opens the pack's store page in the overlay with the item already
            // added to the cart.
            SteamFriends.ActivateGameOverlayToStore(vacuumEnthusiast == IGPShopItemId.VacuumEnthusiast ? VacuumEnthusiastPackAppId : VacuumExpertPackAppId, EOverlayToStoreFlag.k_EOverlayToStoreFlag_AddToCartAndShow);
        }

        /// <summary>
        /// Polls every three seconds until Steam is initialized. For each pack it then compares the
        /// saved flag with BIsDlcInstalled, stores the current value, and notifies and grants
        /// rewards as needed.
        /// </summary>
        public IEnumerator CheckDlcPurchases()
        {
            var interval = new WaitForSeconds(3);

            while (!SteamManager.Initialized)
            {
                Log.Debug("IGPShopManager.CheckPurchases: Waiting for Steam to initialize.");
                yield return interval;
            }

            // IsInstalled copies the flag before the loop overwrites it, so hasChanged compares
            // against the state from the previous check or the last loaded save.
            var dlcItems = new List<(string Name, AppId_t AppId, bool IsInstalled, IGPShopItemId PackId)>
            {
                (Name: "Enthusiast Pack", AppId: VacuumEnthusiastPackAppId, IsInstalled: HasEnthusiastPack, PackId: IGPShopItemId.VacuumEnthusiast),
                (Name: "Expert Pack", AppId: VacuumExpertPackAppId, IsInstalled: HasExpertPack, PackId: IGPShopItemId.VacuumExpert)
            };

            foreach (var dlcItem in dlcItems)
            {
                var currentInstalled = SteamApps.BIsDlcInstalled(dlcItem.AppId);

                // Example: saved false and now installed gives hasChanged true, the "added" notice
                // and the rewards. Saved true and now not installed gives the "removed" notice and
                // clears the flag, but no reward is taken back.
                var hasChanged = dlcItem.IsInstalled != currentInstalled;

                if (dlcItem.PackId == IGPShopItemId.VacuumEnthusiast)
                {
                    HasEnthusiastPack = currentInstalled;
                }
                else
                {
                    HasExpertPack = currentInstalled;
                }

                // Calling GrantPackOnetimeRewards again on every check is harmless: the claimed
                // amounts limit it to amounts that were never granted.
                if (!hasChanged)
                {
                    // Legacy fallback: Previously, there was no way to notify players when the DLC is added, so the notification is only shown when the game is started
                    // only do it when they already have the DLC and not if they completely refunded the DLC earlier.
                    if (currentInstalled)
                    {
                        GrantPackOnetimeRewards(dlcItem.PackId);
                    }
                    continue;
                }

                NotificationManager.PublishNotification(
                    currentInstalled
                        ? "Your " + (dlcItem.PackId == IGPShopItemId.VacuumEnthusiast ? "Enthusiast" : "Expert") + " Pack DLC has been added to your account. Thank you for your support! <sprite name=\"HeartIcon\">"
                        : "Your " + (dlcItem.PackId == IGPShopItemId.VacuumEnthusiast ? "Enthusiast" : "Expert") + " Pack DLC has been removed from your account as it is no longer installed. If this is a mistake, please make sure it is enabled in Steam. Otherwise, contact support.",
                    10.0f);

                gameStats.UpdateGameStats(); // do for the %BOOST placeholders

                if (currentInstalled)
                {
                    GrantPackOnetimeRewards(dlcItem.PackId);
                }
            }
        }

        /// <summary>
        /// Member names are saved as string keys in the claimed dictionaries through ToString, so
        /// renaming a member loses the claims already saved under it.
        /// </summary>
        private enum OtReward
        {
            Tokens,
            AcademyManagers,
            InfinityCapsule1,
            InfinityCapsule2,
            InfinityCapsule3,
            InfinityCapsule4,
            AcademyManagers2
        }

        /// <summary>
        /// Grants, for the given pack, the current total of each reward minus the amount its
        /// claimed dictionary records, then records the full total. Repeat calls therefore grant
        /// nothing, and raising a total later grants only the increase. Example: the Expert token
        /// total is 1000 and 800 is recorded, so 200 tokens are granted with the balancing message
        /// and 1000 is stored.
        /// </summary>
        private void GrantPackOnetimeRewards(IGPShopItemId packId)
        {
            var isEnthusiastPack = packId == IGPShopItemId.VacuumEnthusiast;

            const int enthusiastTokenReward = 200;
            const int expertTokenReward = 1000;
            const int enthusiastAcademyManagerReward = 1;
            const int expertAcademyManagerReward = 3;
            

            // The third value is each capsule's total for the pack. The Enthusiast pack gets 0 of
            // capsules 3 and 4, and 0 never passes the rewardAmount > 0 check.
            var infinityCapsules = new List<(PremiumShopItemId ID, OtReward otRewardId, int OldMaxAmount)>
            {
                (PremiumShopItemId.InfinityCapsule1, OtReward.InfinityCapsule1, isEnthusiastPack ? 3 : 5),
                (PremiumShopItemId.InfinityCapsule2, OtReward.InfinityCapsule2, isEnthusiastPack ? 2 : 4),
                (PremiumShopItemId.InfinityCapsule3, OtReward.InfinityCapsule3, isEnthusiastPack ? 0 : 3),
                (PremiumShopItemId.InfinityCapsule4, OtReward.InfinityCapsule4, isEnthusiastPack ? 0 : 2)
            };

            var claimedOtRewards = isEnthusiastPack ? ClaimedOTEnthusiastRewards : ClaimedOTExpertRewards;
            // If the recorded claim is larger than the current total, the result is negative. Then
            // nothing is granted and the record is left unchanged.
            var tokenRewardsToGrant = claimedOtRewards.TryGetValue(OtReward.Tokens.ToString(), out var claimedTokens)
                ? (isEnthusiastPack ? enthusiastTokenReward : expertTokenReward) - claimedTokens
                : isEnthusiastPack
                    ? enthusiastTokenReward
                    : expertTokenReward;

            // Academy manager claims are read and written under the AcademyManagers2 key.
            var academyManagerRewardToGrant = claimedOtRewards.TryGetValue(OtReward.AcademyManagers2.ToString(), out var claimedAcademyManagers)
                ? (isEnthusiastPack ? enthusiastAcademyManagerReward : expertAcademyManagerReward) - claimedAcademyManagers
                : isEnthusiastPack
                    ? enthusiastAcademyManagerReward
                    : expertAcademyManagerReward;

            // All capsule remainders are worked out from the claims before any grant changes the
            // dictionary.
            var infinityCapsulesToUpdate = new List<(PremiumShopItemId, OtReward, int)>();
            foreach (var (id, otRewardId, oldMaxAmount) in infinityCapsules)
            {
                infinityCapsulesToUpdate.Add(claimedOtRewards.TryGetValue(otRewardId.ToString(), out var claimAmount)
                    ? (id, otRewardId, oldMaxAmount - claimAmount)
                    : (id, otRewardId, oldMaxAmount));
            }

            if (tokenRewardsToGrant > 0)
            {
                // The currency is credited first. The claim is then set to the full total, so the
                // next call finds nothing left to grant.
                currencyManager.GetCurrencyContainer(CurrencyId.VacuumTokens).CurrencyAmount += tokenRewardsToGrant;

                // this is a maximalist approach that will only work if only 1 type of ot reward will be lost in balancing. mod should update otherwise
                var wasBalancing = tokenRewardsToGrant != (isEnthusiastPack ? enthusiastTokenReward : expertTokenReward);
                claimedOtRewards[OtReward.Tokens.ToString()] = isEnthusiastPack ? enthusiastTokenReward : expertTokenReward;
                NotificationManager.PublishNotification(
                    wasBalancing
                    ? $@"Due to balancing you have received an additional {tokenRewardsToGrant} Golden Vacuum Token{(tokenRewardsToGrant > 1 ? "s" : "")}! <sprite name=""HeartIcon"">"
                    : $@"You have received {tokenRewardsToGrant} Golden Vacuum Token{(tokenRewardsToGrant > 1 ? "s" : "")}! <sprite name=""HeartIcon"">",
                10.0f);
            }

            if (academyManagerRewardToGrant > 0) // manager academy license
            {
                managersManager.AddFreeManagers(ManagerType.Academy, academyManagerRewardToGrant);

                // this is a maximalist approach that will only work if only 1 type of ot reward will be lost in balancing. mod should update otherwise
                var wasBalancing = academyManagerRewardToGrant != (isEnthusiastPack ? enthusiastAcademyManagerReward : expertAcademyManagerReward);
                claimedOtRewards[OtReward.AcademyManagers2.ToString()] = isEnthusiastPack ? enthusiastAcademyManagerReward : expertAcademyManagerReward;
                NotificationManager.PublishNotification(wasBalancing
                        ? $@"Due to balancing you have received an additional {
                            academyManagerRewardToGrant} Academy Manager{(
                            academyManagerRewardToGrant > 1 ? "s" : "")}! <sprite name=""HeartIcon"">"
                        : $@"You have received {academyManagerRewardToGrant} Academy Manager{(
                            academyManagerRewardToGrant > 1 ? "s" : "")}! <sprite name=""HeartIcon"">",
                    10.0f);
            }

            // The tuples here hold remainders, not totals, so the full total has to be looked up
            // again from infinityCapsules.
            foreach (var (id, otRewardId, rewardAmount) in infinityCapsulesToUpdate)
            {
                if (rewardAmount <= 0)
                {
                    continue;
                }

                // could also just use x.GetCurrentMaxLevel() to get the exact max amount.
                // Otherwise, we would also need the x.MaxLevel for the prestige level of the item to calculate the exact max amount.
                shopManager.GetConsumableItem(id).Level += rewardAmount;
                
                // this is a maximalist approach that will only work if only 1 type of ot reward will be lost in balancing. mod should update otherwise
                var wasBalancing = rewardAmount != infinityCapsules.First(x => x.otRewardId == otRewardId).OldMaxAmount;
                // Records the full capsule total for this reward, not the remainder just granted.
                claimedOtRewards[otRewardId.ToString()] = infinityCapsules.First(x => x.otRewardId == otRewardId).OldMaxAmount;
                NotificationManager.PublishNotification(
                    wasBalancing
                        ? $@"Due to balancing you have received an additional {
                            rewardAmount} Infinity Capsule{(
                            rewardAmount > 1 ? "s" : "")}! <sprite name=""HeartIcon"">"
                        : $@"You have received {rewardAmount} Infinity Capsule{(
                            rewardAmount > 1 ? "s" : "")}! <sprite name=""HeartIcon"">",
                    10.0f);
            }
        }

        #endregion

        #region Token Shop

        /// <summary>
        /// Keyed by OtReward name, with the value being the amount of that reward already granted.
        /// One dictionary per pack.
        /// </summary>
        public Dictionary<string, int> ClaimedOTEnthusiastRewards { get; private set; } = new();
        public Dictionary<string, int> ClaimedOTExpertRewards { get; private set; } = new();

        /// <summary>
        /// Steam Microtransaction methods and callbacks.
        /// https://partner.steamgames.com/doc/features/microtransactions/implementation
        /// </summary>
        public delegate void MtxPurchaseSuccess(string orderId, IGPShopItemId packType);

        /// <summary>
        /// Static, so MtxGlobalSaveManager can subscribe without a reference to this component. It
        /// is raised only after the server confirms finalization.
        /// </summary>
        public static event MtxPurchaseSuccess? OnMtxPurchaseSuccess;

        /// <summary>
        /// The field: target exposes the property's backing field in the Inspector. ClientSettings
        /// supplies ApiUrl and requestTimeout for both POST requests.
        /// </summary>
        [field: SerializeField]
        public HttpSettingsEditor ClientSettings { get; private set; }

        /// <summary>
        /// A cryptographic generator used to create the order ids in RandomInt64.
        /// </summary>
        private readonly RandomNumberGenerator rand = RandomNumberGenerator.Create();

        /// <summary>
        /// For each purchase in the global record, grants the pack's current amount minus what this
        /// save's ClaimedTokenPacks records. Example: pack 3 pays 1000 and 500 is recorded, so 500
        /// is added with the balancing message. If the order is missing from this save, claimed is
        /// 0 and the full 1000 is added with the purchase message.
        /// </summary>
        private void CheckMtxPurchases()
        {
            // check if we need to add additional tokens to the currency container while preventing abuse when balancing packs
            var wasBalanced = false;
            foreach (var (key, value) in mtxGlobalSaveManager.Purchases)
            {
                var realTokenAmount = VacuumTokenPackAmounts[value.PackType];

                var claimedTokenAmount = ClaimedTokenPacks.TryGetValue(key, out var tokenEntry)
                    ? tokenEntry.ClaimedAmount
                    : 0;

                var tokenAmount = realTokenAmount - claimedTokenAmount;
                if (tokenAmount <= 0)
                {
                    continue;
                }

                currencyManager.GetCurrencyContainer(CurrencyId.VacuumTokens).CurrencyAmount += tokenAmount;
                ClaimedTokenPacks[key] = new LocalTokenEntryModel
                {
                    PackType = value.PackType,
                    ClaimedAmount = realTokenAmount
                };

                NotificationManager.PublishNotification(
                    claimedTokenAmount == 0
                        ? $@"Your purchase of {realTokenAmount} Golden Vacuum Tokens was successful! Thank you for your support <sprite name=""HeartIcon"">"
                        : $@"Due to balancing of token packs, you have been given an additional {tokenAmount} Golden Vacuum Token{(tokenAmount > 1 ? "s" : "")}!",
                    10.0f
                );
                // Set after any grant, including a first-time claim, so the save below runs
                // whenever tokens were added.
                wasBalanced = true;
            }

            if (wasBalanced)
            {
                saveManager.Save(false);
            }
        }

        /// <summary>
        /// This save's record of how many tokens were given for one order. PackType goes through
        /// SafeStringEnumConverter.
        /// </summary>
        public struct LocalTokenEntryModel
        {
            [JsonConverter(typeof(SafeStringEnumConverter))]
            public IGPShopItemId PackType;
            public int             ClaimedAmount;
        }

        /// <summary>
        /// Keyed by the order id as a decimal string. FinishPurchase and
        /// MtxGlobalSaveManager.Purchases use the same form, so CheckMtxPurchases can match the
        /// two.
        /// </summary>
        private Dictionary<string, LocalTokenEntryModel> ClaimedTokenPacks { get; set; } = new();
        private static readonly AppId_t VacuumEnthusiastPackAppId = new(0);

        private static readonly AppId_t VacuumExpertPackAppId = new(0);

        /// <summary>
        /// The numeric itemId sent to the server for each token pack in InitPurchase.
        /// </summary>
        private readonly Dictionary<IGPShopItemId, int> itemIdMap = new()
        {
            { IGPShopItemId.VacuumTokens1, 1001 },
            { IGPShopItemId.VacuumTokens2, 1002 },
            { IGPShopItemId.VacuumTokens3, 1003 },
            { IGPShopItemId.VacuumTokens4, 1004 }
        };

        /// <summary>
        /// Tokens per pack. It is read both when buying and in CheckMtxPurchases, so raising a
        /// value tops up earlier buyers on their next load.
        /// </summary>
        public static readonly Dictionary<IGPShopItemId, int> VacuumTokenPackAmounts = new()
        {
            { IGPShopItemId.VacuumTokens1, 250 },
            { IGPShopItemId.VacuumTokens2, 500 },
            { IGPShopItemId.VacuumTokens3, 1000 },
            { IGPShopItemId.VacuumTokens4, 2000 }
        };
        /// <summary>
        /// Pending orders for the current session only, keyed by order id. FinishPurchase finds the
        /// pack amount and id here.
        /// </summary>
        private readonly Dictionary<long, (int Amount, IGPShopItemId Id)> orderIdToPackData = new();

        /// <summary>
        /// JsonUtility maps public fields by name, so these field names must match the keys in the
        /// server's JSON response.
        /// </summary>
        public class ApiReturn
        {
            public bool   success;
            public string error;
        }

        public class ApiReturnTransaction : ApiReturn
        {
            public string transid;
        }

        public void InitiateTokenPurchase(IGPShopItemId shopItemId)
        {
            Debug.Log($"IGPShopManager.InitiateTokenPurchase: {shopItemId}");

            if (!SteamDlcMtxPreCheck())
            {
                return;
            }

            InitializePurchase(shopItemId);
        }

        /// <summary>
        /// Registers the order locally before the POST so the later authorization callback can find
        /// it. The response is checked only for a transid, and tokens are credited only in
        /// FinishPurchase after Steam reports authorization.
        /// </summary>
        private void InitializePurchase(IGPShopItemId shopItemId)
        {
            var userId = SteamUser.GetSteamID().ToString();
            Debug.Log("User id: " + userId);

            // A random non-negative 64-bit id. Dictionary.Add throws ArgumentException if the same
            // id is already pending.
            var orderId = RandomInt64();
            Debug.Log("Order id: " + orderId);

            var amount = VacuumTokenPackAmounts[shopItemId];
            orderIdToPackData.Add(orderId, (amount, shopItemId));

            var secureData = new Dictionary<string, string>
            {
                { "appId", AppId },
                { "itemId", itemIdMap[shopItemId].ToString() },
                { "tokenAmount", amount.ToString() },
                { "steamId", userId },
                { "orderId", orderId.ToString() },
                { "itemDescription", $"{amount} Golden Vacuum Tokens" },
                { "category", "GoldenVacuumTokens" }
            };

            // The endpoint is ApiUrl followed directly by "InitPurchase", so ApiUrl has to end
            // with its path separator.
            Http.Post(ClientSettings.ApiUrl + "InitPurchase", secureData)
                .SetTimeout(ClientSettings.requestTimeout)
                .OnSuccess(response =>
                {
                    var result = JsonUtility.FromJson<ApiReturnTransaction>(response.Text);

                    // An empty transid means the server did not start the transaction. The order
                    // stays in orderIdToPackData, and nothing is charged or granted.
                    if (string.IsNullOrEmpty(result.transid))
                    {
                        // Cannot MTX, no transaction Id.
                        NotificationManager.PublishNotification("Something went wrong with your purchase. Please try again later.", 3.0f);
                        Debug.Log("Purchase not initiated: " + result.error);
                        return;
                    }

                    Debug.Log("Transaction initiated. Id:" + result.transid);
                })
                .OnError(response =>
                {
                    NotificationManager.PublishNotification("Something went wrong with your purchase. Please try again later.", 3.0f);
                    Debug.Log("Error response: " + response.Text);
                })
                .OnNetworkError(response =>
                {
                    NotificationManager.PublishNotification("Unable to connect to the server. Please check your internet connection and try again later. If the problem persists, please contact support.", 3.0f);
                    Debug.Log("Network error: " + response.Text);
                })
                .Send();

            return;

            long RandomInt64()
            {
                var buffer = new byte[8];
                rand.GetBytes(buffer);

                // clear the sign bit so result is always non-negative
                buffer[7] &= 0x7F;

                return BitConverter.ToInt64(buffer, 0);
            }
        }

        /// <summary>
        /// Only m_bAuthorized == 1 leads to finalization. A refusal is only logged, with no server
        /// call and no notice to the player. m_ulOrderID is the same non-negative id that was sent,
        /// so its decimal string matches the local key.
        /// </summary>
        private void OnMicroTxnAuthorizationResponse(MicroTxnAuthorizationResponse_t pCallback)
        {
            // Check the 'm_bAuthorized' member of the callback struct to determine
            // if the user has authorized the purchase. If 'm_bAuthorized' is 1, then
            // the user has authorized the purchase, and you can proceed with giving
            // the reward to the user.
            if (pCallback.m_bAuthorized == 1)
            {
                Debug.Log($"Authorized transaction: {pCallback.m_bAuthorized}");

                FinishPurchase(pCallback.m_ulOrderID.ToString());
            }
            else
            {
                Debug.Log($"Transaction not authorized: {pCallback.m_bAuthorized}");
            }
            
            Debug.Log($"[{MicroTxnAuthorizationResponse_t.k_iCallback} - MicroTxnAuthorizationResponse] - {pCallback.m_unAppID} -- {pCallback.m_ulOrderID} -- {pCallback.m_bAuthorized}");
        }
        
        /// <summary>
        /// Asks the server to finalize the order, then uses the locally stored pack data to credit
        /// tokens. It records the claim so CheckMtxPurchases will not pay again, raises the event
        /// so the global record gets the order, and then saves.
        /// </summary>
        private void FinishPurchase(string orderId)
        {
            var secureData = new Dictionary<string, string>
            {
                { "appId", AppId },
                { "orderId", orderId}
            };
            
            Debug.Log("IGPShopManager.FinishPurchase: " + orderId);
            Http.Post(ClientSettings.ApiUrl + "FinalizePurchase", secureData)
                .SetTimeout(ClientSettings.requestTimeout)
                .OnSuccess(response =>
                {
                    var result = JsonUtility.FromJson<ApiReturn>(response.Text);
                    if (!result.success)
                    {
                        // Cannot confirm MTX :(
                        NotificationManager.PublishNotification("Something went wrong with your purchase. Please try again later.", 3.0f);
                        Debug.Log("Purchase not finalized: " + result.error);
                        return;
                    }

                    // Parsing back to long works because the ids were generated with the sign bit
                    // cleared.
                    if (!orderIdToPackData.TryGetValue(long.Parse(orderId), out var packData))
                    {
                        // Payment processed but local item not found!
                        Debug.LogError($"IGPShopManager.FinishPurchase: packData not found for orderId: {orderId}");
                        NotificationManager.PublishNotification("Something went wrong with your purchase. Please contact the developer if funds were deducted from your account but you did not receive your tokens.", 3.0f);
                        return;
                    }

                    NotificationManager.PublishNotification(
                        "Your purchase of " + packData.Amount + " Golden Vacuum Tokens was successful! Thank you for your support <sprite name=\"HeartIcon\">",
                        3.0f);

                    currencyManager.GetCurrencyContainer(CurrencyId.VacuumTokens).CurrencyAmount += packData.Amount;
                    // The full pack amount is recorded, so the next load's CheckMtxPurchases finds
                    // nothing left to grant for this order.
                    ClaimedTokenPacks.Add(
                        orderId,
                        new LocalTokenEntryModel
                        {
                            PackType = packData.Id,
                            ClaimedAmount = packData.Amount
                        });
                    // Raised before the save so that the MtxGlobalSaveManager handler has added
                    // the order to Purchases by the time Save runs.
                    OnMtxPurchaseSuccess?.Invoke(orderId, packData.Id);
                    saveManager.Save(true);
                    
                    Debug.Log("Transaction Finished.");
                })
                .OnError(response =>
                {
                    NotificationManager.PublishNotification("Something went wrong with your purchase. Please try again later.", 3.0f);
                    Debug.Log("Error response: " + response.Text);
                })
                .OnNetworkError(response =>
                {
                    NotificationManager.PublishNotification("Unable to connect to the server. Please check your internet connection and try again later. If the problem persists, please contact support.", 3.0f);
                    Debug.Log("Network error: " + response.Text);
                })
                .Send();
        }
        
        #endregion 
    }
}
