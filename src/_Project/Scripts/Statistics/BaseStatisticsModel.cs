/*
 * Serializable shape of the totals that every statistics manager shares. JsonProperty fixes each
 * JSON key name, and DustStatistics starts empty rather than null.
 */
using System.Collections.Generic;
using _Project.Scripts.Persistence.Id;
using Newtonsoft.Json;

namespace _Project.Scripts.Statistics
{
    public abstract class BaseStatisticsModel
    {
        [JsonProperty("MoneyEarned")]
        public double MoneyEarned { get; set; }
        [JsonProperty("DistanceTravelled")]
        public double DistanceTravelled { get; set; }
        [JsonProperty("DustStatistics")]
        public Dictionary<DustTypeId, DustStatistics> DustStatistics { get; set; } = new();
    }
}
