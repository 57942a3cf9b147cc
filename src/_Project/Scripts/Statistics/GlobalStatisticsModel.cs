using System.Collections.Generic;
using _Project.Scripts.Persistence.Id;
using Newtonsoft.Json;

namespace _Project.Scripts.Statistics
{
    /// <summary>
    /// Saved shape of the all-time statistics: the base totals plus the token, prestige and chest
    /// counts. The JSON property names are save-file keys.
    /// </summary>
    internal class GlobalStatisticsModel : BaseStatisticsModel
    {
        [JsonProperty("VacuumTokens")]
        public double VacuumTokens { get; set; }
        [JsonProperty("CompressedDustTokens")]
        public double CompressedDustTokens { get; set; }
        [JsonProperty("Prestiges")]
        public int Prestiges { get; set; }
        [JsonProperty("CollectedChests")]
        public Dictionary<ChestId, int> CollectedChests { get; set; }
        [JsonProperty("OpenedChests")]
        public Dictionary<ChestId, int> OpenedChests { get; set; }
    }
}
