/*
 * Keeps a record of every finalized token purchase, keyed by order id, in the global save's Tokens
 * section. Between Awake and OnDestroy it listens to IGPShopManager.OnMtxPurchaseSuccess and adds
 * an entry with the UTC purchase time. IGPShopManager.CheckMtxPurchases reads Purchases on each
 * load to grant tokens that a given save has not yet received.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.Shops.Manager.IGP
{
    /// <summary>
    /// Handle purchase of entitlements. Some items might have to be manually given back to the player depending on game logic.
    /// </summary>
    public class MtxGlobalSaveManager : MonoBehaviour, ISaveable
    {
        public Dictionary<string, TokenEntryModel> Purchases { get; private set; } = new Dictionary<string, TokenEntryModel>();

        void Awake()
        {
            IGPShopManager.OnMtxPurchaseSuccess += OnMTXPurchaseSuccess;
        }

        void OnDestroy()
        {
            IGPShopManager.OnMtxPurchaseSuccess -= OnMTXPurchaseSuccess;
        }

        private void OnMTXPurchaseSuccess(string orderId, IGPShopItemId packType)
        {
            // Dictionary.Add throws if the same order id is reported twice.
            Purchases.Add(orderId, new TokenEntryModel()
            {
                OrderId = orderId,
                PackType = packType,
                PurchaseTime = DateTime.UtcNow
            });
        }

        #region Save

        public struct TokenEntryModel
        {
            public string      OrderId;

            [JsonConverter(typeof(SafeStringEnumConverter))]
            public IGPShopItemId PackType;

            public DateTime    PurchaseTime;
        }

        public string GetSaveSectionId() => GlobalSaveFileSectionId.Tokens.ToString();

        public JToken CaptureState() => JToken.FromObject(new TokenWrapperModel { Purchases = Purchases });

        public void RestoreState(JToken state)
        {
            var saveState = state.ToObject<TokenWrapperModel>();
            // A save without a Purchases entry restores an empty dictionary, so later Add calls
            // work.
            Purchases = saveState.Purchases ?? new Dictionary<string, TokenEntryModel>();
        }

        public bool IsGlobal() => true;

        /// <summary>
        /// The wrapper gives the section a JSON object with a single Purchases key.
        /// </summary>
        public struct TokenWrapperModel
        {
            public Dictionary<string, TokenEntryModel> Purchases;
        }

        #endregion
    }
}
