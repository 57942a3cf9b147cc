using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.DustDepositShop
{
    /// <summary>
    /// The red truck: one row per unlocked dust type with its stored lumps and what they are worth.
    /// A row's Sell button turns all lumps of that type into Money at their lump sell worth.
    /// </summary>
    public class DustDepositShopController : MonoBehaviour
    {
        public Transform content;
        public GameObject rowPrefab;

        private readonly Dictionary<DustSO, TextMeshProUGUI> rows = new();
        private GameStats gameStats;
        private CurrencyManager currencyManager;

        private void Awake()
        {
            gameStats = FindObjectOfType<GameStats>();
            currencyManager = FindObjectOfType<CurrencyManager>();
        }

        /// <summary>
        /// The rows are built anew on every opening, so types unlocked or relocked since are followed.
        /// </summary>
        private void OnEnable()
        {
            content.DestroyAllChildren();
            rows.Clear();
            foreach (var dustSo in FindObjectOfType<DustManager>().DustTypesInGame.Where(so => so.unlocked))
            {
                var row = Instantiate(rowPrefab, content, false);
                row.transform.Find("SellButton").GetComponent<Button>().onClick.AddListener(() => Sell(dustSo));
                rows.Add(dustSo, row.transform.Find("Text").GetComponent<TextMeshProUGUI>());
            }
        }

        private void Update()
        {
            foreach (var (dustSo, text) in rows)
            {
                text.text = $"{dustSo.Name}: {NumberNotationManager.Instance.FormatNumber(dustSo.StoredLumps, "N0")} lumps, worth " +
                            $"{NumberNotationManager.Instance.FormatNumber(Worth(dustSo), "N0")} <sprite name=\"MoneySimple\">";
            }
        }

        private double Worth(DustSO dustSo) => dustSo.StoredLumps * gameStats.ComputedDustStats[dustSo.dustTypeId].LumpSellWorth;

        private void Sell(DustSO dustSo)
        {
            // Without lumps nothing is sold: even a change of zero would count as a change in Money.
            if (dustSo.StoredLumps <= 0) return;
            var worth = Worth(dustSo);
            dustSo.StoredLumps = 0;
            currencyManager.GetCurrencyContainer(CurrencyId.Money).CurrencyAmount += worth;
        }
    }
}
