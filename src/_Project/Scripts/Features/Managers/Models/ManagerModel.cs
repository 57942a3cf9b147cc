/*
 * Serializable record of one manager, identified by Guid. Equality and hashing use only Guid, so
 * two models with the same Guid are equal even if their other fields differ. Enum fields go
 * through SafeStringEnumConverter. The ScriptableObject reference is kept out of JSON.
 */
using System;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Utils;
using Newtonsoft.Json;

namespace _Project.Scripts.Features.Managers.Models
{
    public class ManagerModel
    {
        /// <summary>
        /// Excluded from JSON, so after deserialization this stays null until something assigns it.
        /// </summary>
        [JsonIgnore]
        public ManagerSO Manager;

        
        public string Guid { get; set; }
        public string ManagerId { get; set; }

        [JsonConverter(typeof(SafeStringEnumConverter))]
        public LocationId LocationId { get; set; }

        public int Slot { get; set; }

        [JsonConverter(typeof(SafeStringEnumConverter))]
        public ManagerPrimaryEffectType PrimaryEffect { get; set; }

        [JsonConverter(typeof(SafeStringEnumConverter))]
        public ManagerSecondaryEffectType SecondaryEffect { get; set; }

        public override bool Equals(object? obj)
        {
            return obj is ManagerModel other && Guid == other.Guid;
        }

        protected bool Equals(ManagerModel other)
        {
            return Guid == other.Guid;
        }

        public override int GetHashCode()
        {
            // A null Guid hashes to 0, which matches Equals treating two null Guids as equal.
            return Guid?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return $"{Guid} - {ManagerId} - {LocationId} - {PrimaryEffect} - {SecondaryEffect}";
        }
    }
}
