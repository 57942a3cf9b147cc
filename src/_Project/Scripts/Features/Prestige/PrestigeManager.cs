/*
 * Runs a prestige in two phases. TriggerPrePrestige raises the static IsPrestiging flag, which
 * other systems read to pause themselves. It then calls OnPrePrestige on every loaded
 * MonoBehaviour that implements IPrestigeable, including inactive ones, highest priority first.
 * TriggerPrestige grants compressed dust tokens, resets each dust type, calls OnPrestige in the
 * same priority order and clears the flag. The flag stays set between the two calls.
 */
using System.Linq;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.Statistics;
using UnityEngine;

namespace _Project.Scripts.Features.Prestige
{
    public class PrestigeManager : MonoBehaviour
    {
        public static bool IsPrestiging { get; private set; }

        private Dust.DustManager dustManager;
        private CurrencyManager currencyManager;
        private GameStats gameStats;
        private PrestigeStatisticsManager prestigeStatisticsManager;

        private void Start()
        {
            dustManager = FindObjectOfType<Dust.DustManager>();
            gameStats = FindObjectOfType<GameStats>();
            currencyManager = FindObjectOfType<CurrencyManager>();
            prestigeStatisticsManager = FindObjectOfType<PrestigeStatisticsManager>();
        }

        public void TriggerPrePrestige()
        {
            IsPrestiging = true;

            // Resources.FindObjectsOfTypeAll also returns inactive objects, so disabled components
            // still get the hook. ToList is needed because ForEach is defined on List.
            Resources.FindObjectsOfTypeAll<MonoBehaviour>()
                .OfType<IPrestigeable>()
                .OrderByDescending(prestigeable => prestigeable.GetPrestigePriority())
                .ToList()
                .ForEach(prestigeable => prestigeable.OnPrePrestige());
        }

        public void TriggerPrestige()
        {
            // Tokens are computed and granted before any OnPrestige call runs, so the calculation
            // reads the statistics as they stand before the reset hooks. Flooring turns, for
            // example, 30.7 into 30 granted tokens.
            var prestigeTokens = System.Math.Floor(CalculatePrestigeTokens());
            GrantPrestigeTokens(prestigeTokens);

            dustManager.DustTypesInGame.ForEach(dustType => dustType.OnPrestige());

            Resources.FindObjectsOfTypeAll<MonoBehaviour>()
                .OfType<IPrestigeable>()
                .OrderByDescending(prestigeable => prestigeable.GetPrestigePriority())
                .ToList()
                .ForEach(prestigeable => prestigeable.OnPrestige());

            IsPrestiging = false;
        }

        private void GrantPrestigeTokens(double tokensToGrant)
        {
            var currencyContainer = currencyManager.GetCurrencyContainer(CurrencyId.CompressedDustTokens);
            currencyContainer.CurrencyAmount += tokensToGrant;
        }

        public double CalculatePrestigeTokens()
        {
            // Adds up lumps collected times lump base worth across all dust types, then takes the
            // square root and multiplies. For example, 100 lumps worth 4 give sqrt(400) = 20, and
            // with a multiplier of 1.5 that is 30.
            return System.Math.Sqrt(prestigeStatisticsManager.DustStatistics
                .Select(pair => pair.Value.DustLumpsCollected *
                                dustManager.GetDustSOById(pair.Key).lumpBaseWorth)
                .Sum()) * gameStats.PrestigeTokenMultiplier;
        }
    }
}
