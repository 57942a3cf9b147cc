/*
 * Routes currency lookups to the right container: CurrencyId values map to CurrencyContainer
 * objects owned here, and DustTypeId values map to the DustSO assets held by DustManager. It saves
 * and restores its own containers as one section and zeroes most of them on prestige. Its save and
 * prestige code leave dust amounts alone. Awake must run before any lookup, because it builds the
 * container dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace _Project.Scripts.Shops.Currencies
{
    public class CurrencyManager : MonoBehaviour, ISaveable, IPrestigeable
    {
        [SerializeField]
        private DustManager dustManager;
        
        private Dictionary<CurrencyId, CurrencyContainer> currencies = new Dictionary<CurrencyId, CurrencyContainer>();
        
        private void Awake()
        {
            // Every CurrencyId value gets a container, so the indexer lookup below finds each id;
            // this replaces the empty dictionary set at declaration.
            currencies = Enum.GetValues(typeof(CurrencyId))
                .Cast<CurrencyId>()
                .ToDictionary(id => id, id => new CurrencyContainer(id));
        }

        public ICurrencyContainer GetCurrencyContainer(Enum id)
        {
            // Dispatch uses the exact runtime type, and any other enum type throws
            // ArgumentException.
            if (id.GetType() == typeof(DustTypeId))
                return GetCurrencyContainer((DustTypeId)id);
            if (id.GetType() == typeof(CurrencyId))
                return GetCurrencyContainer((CurrencyId)id);
            throw new ArgumentException("Invalid currency id type");
        }

        public ICurrencyContainer GetCurrencyContainer(CurrencyId id)
        {
            return currencies[id];
        }

        public ICurrencyContainer GetCurrencyContainer(DustTypeId id)
        {
            return dustManager.GetDustSOById(id);
        }
        
        public void OnPrestige()
        {
            currencies
                .Where(pair => 
                    // Vacuum tokens and compressed dust tokens are preserved on prestige
                    pair.Key != CurrencyId.VacuumTokens && pair.Key != CurrencyId.CompressedDustTokens)
                .ToList().ForEach(pair => pair.Value.CurrencyAmount = 0);
        }

        public string GetSaveSectionId()
        {
            return SaveFileSectionId.Currencies.ToString();
        }
        
        public JToken CaptureState()
        {
            var currenciesModel = new CurrencyManagerModel()
            {
                CurrencyData = currencies.ToDictionary(currency => currency.Key, currency => currency.Value.CaptureState())
            };
            return JObject.FromObject(currenciesModel);
        }

        public void RestoreState(JToken state)
        {
            var currenciesModel = state.ToObject<CurrencyManagerModel>();
            foreach (var currencyId in currenciesModel.CurrencyData.Keys)
            {
                // Saved ids with no container are skipped, and containers missing from the save
                // keep their current amounts.
                if (currencies.TryGetValue(currencyId, out var currencyContainer))
                {
                    currencyContainer.RestoreState(currenciesModel.CurrencyData[currencyId]);
                }
            }
        }
        
        public struct CurrencyManagerModel
        {
            [JsonProperty("currencyData")]
            public Dictionary<CurrencyId, JToken> CurrencyData;
        }
    }
}
