/*
 * A weighted random table of reward entries. Each entry has a weight, a name, an action and an
 * availability check, and keeps a cached share of the total weight. Add recomputes every share,
 * and GetRandomEntry picks by cumulative weight, drawing again whenever the picked entry is
 * unavailable. Enumeration together with the Add overloads allows collection-initializer syntax.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace _Project.Scripts.Features.Chests
{
    public class LootTableEntry
    {
        public string Name { get; set; }
        public int Weight { get; set; }
        public Action Action { get; set; }
        /// <summary>
        /// Defaults to always available, so entries added without a check can always be picked.
        /// </summary>
        public Func<bool> Available { get; set; } = () => true;
        /// <summary>
        /// Set by LootTable as this entry's weight divided by the weight of all entries, whether
        /// available or not.
        /// </summary>
        public double Percentage { get; set; }
    }

    public class LootTable : IEnumerable<LootTableEntry>
    {
        private List<LootTableEntry> Entries { get; } = new();

        public int TotalWeight => Entries.Sum(entry => entry.Weight);

        public void Add(int weight, string name, Action action)
        {
            Entries.Add(new LootTableEntry
            {
                Name = name,
                Weight = weight,
                Action = action
            });

            UpdatePercentages();
        }

        public void Add(int weight, string name, Action action, Func<bool> available)
        {
            Entries.Add(new LootTableEntry
            {
                Name = name,
                Weight = weight,
                Action = action,
                Available = available
            });

            UpdatePercentages();
        }

        private void UpdatePercentages()
        {
            var totalWeight = TotalWeight;
            foreach (var lootTableEntry in Entries)
            {
                // The double cast avoids integer division, e.g. weight 10 of total 100 gives 0.1.
                lootTableEntry.Percentage = (double) lootTableEntry.Weight / totalWeight;
            }
        }

        public LootTableEntry GetRandomEntry()
        {
            var totalWeight = Entries.Sum(entry => entry.Weight);

            LootTableEntry chosenEntry = null;

            // Draws until an available entry comes up. If no entry is ever available, including an
            // empty table, the loop does not end.
            while (chosenEntry == null || !chosenEntry.Available())
            {
                // The int range is 1 to totalWeight inclusive, and an entry takes the numbers up
                // to its running weight sum, so each entry is hit by as many numbers as its
                // weight, e.g. weights 41, 41, 10, 4, 4 give the first 41 chances in 100.
                var randomNumber = UnityEngine.Random.Range(1, totalWeight + 1);
                var weightSum = 0;

                // Entries are walked from heaviest to lightest, with ties kept in insertion order.
                // The order changes which numbers map to which entry, but not how many numbers
                // each entry gets.
                foreach (var entry in Entries.OrderByDescending(entry => entry.Weight))
                {
                    weightSum += entry.Weight;

                    if (weightSum < randomNumber) continue;

                    chosenEntry = entry;
                    break;
                }
            }

            return chosenEntry;
        }

        public IEnumerator<LootTableEntry> GetEnumerator()
        {
            return Entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Entries.GetEnumerator();
        }
    }
}
