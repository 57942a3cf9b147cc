/*
 * Value struct of two start timestamps and two long time counters. Explicit JsonProperty names
 * keep the saved keys fixed even if the fields are renamed.
 */
using System;
using Newtonsoft.Json;

namespace _Project.Scripts.GameInfo
{
    public struct TimeModel
    {
        [JsonProperty("GameStartTime")] public DateTime gameStartTime;
        [JsonProperty("InGameTime")] public long inGameTime;
        [JsonProperty("PrestigeStartTime")] public DateTime prestigeStartTime;
        [JsonProperty("InGamePrestigeTime")] public long inGamePrestigeTime;
    }
}
