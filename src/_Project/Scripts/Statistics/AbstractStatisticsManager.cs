/*
 * Keeps running totals of money gained, distance moved, and dust lumps and particles collected per
 * dust type, by subscribing to events on each dust type, the money currency container and the
 * player mover. Subclasses supply the title, extra rows and saving. Awake creates one zeroed entry
 * per dust type in the game before subscribing, so the handlers can index the dictionary without
 * missing keys; OnDestroy unsubscribes the same set. GetStatistics turns the totals into id and
 * text rows for display. Every handler ignores changes of zero or less, so spending or losing an
 * amount never lowers a total.
 */
using System.Collections.Generic;
using _Project.Scripts.Dust;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.Shops.Currencies;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.Utils;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.Statistics
{
    public abstract class AbstractStatisticsManager : MonoBehaviour, ISaveable, IStatisticsProvider
    {
        [SerializeField]
        private DustManager dustManager;

        [SerializeField]
        private PlayerMouseFollow playerMouseFollow;
        
        [SerializeField]
        protected CurrencyManager currencyManager;


        public double MoneyEarned { get; protected set; }
        public double DistanceTravelled { get; protected set; }

        /// <summary>
        /// Values are structs, so a handler must read an entry, change the copy, and store it back;
        /// changing the copy alone would leave the dictionary unchanged.
        /// </summary>
        public Dictionary<DustTypeId, DustStatistics> DustStatistics { get; } = new();

        
        public abstract string GetTitle();

        private void Awake()
        {
            // Add throws if two dust types share a dustTypeId, so each id must appear once in
            // DustTypesInGame.
            foreach (DustSO dustSO in dustManager.DustTypesInGame)
            {
                DustStatistics.Add(dustSO.dustTypeId, new DustStatistics());
            }
            
            // Subscribing only after the dictionary is filled means a dust event can't arrive for
            // a key that isn't there yet.
            SetListeners();
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        private void SetListeners()
        {
            foreach (DustSO dustSO in dustManager.DustTypesInGame)
            {
                dustSO.OnLumpAmountChanged += OnLumpAmountChanged;
                dustSO.OnParticleAmountChanged += OnParticleAmountChanged;
            }
            // The money container is looked up again on removal, so GetCurrencyContainer must
            // return the same object both times for the handler to come off.
            currencyManager.GetCurrencyContainer(CurrencyId.Money).OnCurrencyAmountChanged += OnMoneyAmountChanged;
            playerMouseFollow.OnPlayerMove += OnPlayerMove;
        }

        private void OnPlayerMove(double changedBy, double total)
        {
            // Only forward movement adds up; for example, a move of 2.5 followed by one of -1
            // leaves 2.5 added.
            if (changedBy <= 0) return;
            DistanceTravelled += changedBy;
        }

        private void RemoveListeners()
        {
            foreach (DustSO dustSO in dustManager.DustTypesInGame)
            {
                dustSO.OnLumpAmountChanged -= OnLumpAmountChanged;
                dustSO.OnParticleAmountChanged -= OnParticleAmountChanged;
            }
            currencyManager.GetCurrencyContainer(CurrencyId.Money).OnCurrencyAmountChanged -= OnMoneyAmountChanged;
            playerMouseFollow.OnPlayerMove -= OnPlayerMove;
        }
        
        private void OnMoneyAmountChanged(double changedBy, double amount)
        {
            // Earning 100 and then spending 40 gives changedBy 100 and then -40, so MoneyEarned
            // grows by 100 only.
            if (changedBy <= 0) return;
            MoneyEarned += changedBy;
        }

        private void OnParticleAmountChanged(DustSO dustSO, double changedBy, double particlesBeforeCompression, double totalParticlesAfterCompression)
        {
            if (changedBy <= 0) return;
            
            // The indexer throws if this dust type was not in DustTypesInGame when Awake ran.
            DustStatistics value = DustStatistics[dustSO.dustTypeId];
            value.ParticlesCollected += changedBy;
            // Writing the copy back is what stores the new count.
            DustStatistics[dustSO.dustTypeId] = value;
        }

        private void OnLumpAmountChanged(DustSO dustSO, double changedBy, double totalLumps)
        {
            if (changedBy <= 0) return;
            DustStatistics statistics = DustStatistics[dustSO.dustTypeId];
            statistics.DustLumpsCollected += changedBy;
            DustStatistics[dustSO.dustTypeId] = statistics;
        }
        /// <summary>
        /// Rows come in a fixed order: subclass prepend rows, money, distance, subclass append
        /// rows, then dust rows. Each id ends with the concrete class name, so two managers shown
        /// together produce distinct ids.
        /// </summary>
        public IEnumerable<IdObject<string, string>> GetStatistics()
        {
            foreach (IdObject<string, string> idObjects in GetChildStatisticsPrepend())
            {
                yield return idObjects;
            }
            yield return new IdObject<string, string>($"MoneyEarned{GetType().Name}",
                "Money earned: " + NumberNotationManager.Instance.FormatNumber(MoneyEarned, "N0") +
                " <sprite name=\"MoneySimple\">");
            yield return new IdObject<string, string>($"DistanceTravelled{GetType().Name}",
                "Distance travelled: " + NumberNotationManager.Instance.FormatNumber(DistanceTravelled, "N0") +
                " steps <sprite name=\"ShoeIconNoStripes\">");
            foreach (IdObject<string, string> idObjects in GetChildStatisticsAppend())
            {
                yield return idObjects;
            }

            // Dust rows follow the dictionary's own enumeration order, not a sorted order.
            foreach (IdObject<string, string> dustStatistics in GetDustStatistics())
            {
                yield return dustStatistics;
            }
        }

        private IEnumerable<IdObject<string, string>> GetDustStatistics()
        {
            foreach (KeyValuePair<DustTypeId, DustStatistics> keyValuePair in DustStatistics)
            {
                keyValuePair.Deconstruct(out DustTypeId dustTypeId, out DustStatistics dustStatistics);

                // This is called for every key, including any added later by a subclass's restore,
                // so the dust manager must resolve each of them.
                DustSO dustSO = dustManager.GetDustSOById(dustTypeId);

                // A locked dust type still gets a row once anything of it has been collected; a
                // locked type with both counts at zero is left out.
                if (dustSO.unlocked || dustStatistics.DustLumpsCollected > 0 || dustStatistics.ParticlesCollected > 0)
                {
                    yield return new IdObject<string, string>(
                        $"{dustTypeId}{GetType().Name}",
                        $"{dustSO.Name}: {NumberNotationManager.Instance.FormatNumber(dustStatistics.DustLumpsCollected, "N0")} <sprite name=\"{dustSO.dustTypeId}FontIcon\"> {NumberNotationManager.Instance.FormatNumber(dustStatistics.ParticlesCollected, "N0")} <sprite name=\"{dustSO.dustTypeId}ParticleFontIcon\">");
                }
            }
        }

        /// <summary>
        /// Rows yielded here appear before the money row.
        /// </summary>
        protected abstract IEnumerable<IdObject<string, string>> GetChildStatisticsPrepend();
        /// <summary>
        /// Rows yielded here appear after the distance row and before the dust rows.
        /// </summary>
        protected abstract IEnumerable<IdObject<string, string>> GetChildStatisticsAppend();
        
        public abstract string GetSaveSectionId();
        public abstract JToken CaptureState();
        public abstract void RestoreState(JToken state);
    }
}
