/*
 * Tracks statistics for the current prestige run and clears them on each prestige. MoneyEarned,
 * DistanceTravelled and the per-dust-type statistics come from the base class. This class adds two
 * time lines to the displayed list and saves and loads those fields as its own section. OnPrestige
 * zeroes the totals and gives every existing dust type key a fresh statistics object.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Utils;
using Newtonsoft.Json.Linq;

namespace _Project.Scripts.Statistics
{
    internal class PrestigeStatisticsManager : AbstractStatisticsManager, IPrestigeable
    {
        public override string GetTitle()
        {
            return "Prestige Statistics";
        }

        protected override IEnumerable<IdObject<string, string>> GetChildStatisticsPrepend()
        {
            // Each entry pairs an id with display text; the sprite tag is markup that shows the
            // ClockIcon sprite after the time.
            yield return new IdObject<string, string>("PrestigeSinceStart",
                "Since start: " + GameTimeTracker.PrestigeTimeFormatted +
                " <sprite name=\"ClockIcon\">");
            yield return new IdObject<string, string>("PrestigeInGame",
                "In-game time: " + GameTimeTracker.InGamePrestigeTimeFormatted +
                " <sprite name=\"ClockIcon\">");
        }

        protected override IEnumerable<IdObject<string, string>> GetChildStatisticsAppend()
        {
            yield break;
        }

        public void OnPrestige()
        {
            MoneyEarned = 0;
            DistanceTravelled = 0;

            // Keys are copied to a list first, so the dictionary is not being enumerated while it
            // is written to.
            foreach (DustTypeId key in DustStatistics.Keys.ToList())
            {
                DustStatistics[key] = new DustStatistics();
            }
        }

        public override string GetSaveSectionId()
        {
            return SaveFileSectionId.PrestigeStatistics.ToString();
        }

        public override JToken CaptureState()
        {
            var model = new PrestigeStatisticsModel
            {
                MoneyEarned = MoneyEarned,
                DistanceTravelled = DistanceTravelled,
                DustStatistics = DustStatistics
            };

            return JToken.FromObject(model);
        }

        public override void RestoreState(JToken state)
        {
            var restoredModel = state.ToObject<PrestigeStatisticsModel>();

            // A null token yields no model and leaves the statistics unchanged.
            if (restoredModel == null) return;

            MoneyEarned = restoredModel.MoneyEarned;
            DistanceTravelled = restoredModel.DistanceTravelled;
            // Only dust types listed in DustManager.AllDustTypesOrdered are restored. Saved
            // entries for other types are dropped, and types missing from the save keep their
            // current statistics.
            foreach ((DustTypeId dustId, DustStatistics dustStatistics) in restoredModel.DustStatistics.Where(pair =>
                         DustManager.AllDustTypesOrdered.Contains(pair.Key)))
            {
                DustStatistics[dustId] = dustStatistics;
            }
        }
    }
}
