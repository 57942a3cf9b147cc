/*
 * Converts the per-dust-type spawn stats held by GameStats into lump and particle rates per minute
 * or per second. Each method looks up the ComputedDustStats entry for one dust type and combines
 * spawn amount, spawn interval, particles per lump and a vacuumed multiplier. The two lump-based
 * methods return 0 when lump spawning is off for that type. The GameStats reference is found in
 * Awake, so the methods can only be called after Awake has run.
 */
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using UnityEngine;

namespace _Project.Scripts.Features.OfflineRewards
{
    public class DustTimeCalculator : MonoBehaviour
    {
        private const int SecondsInMinute = 60;
        private GameStats gameStats;

        private void Awake()
        {
            gameStats = FindObjectOfType<GameStats>();
        }

        /// <summary>
        /// Works out how many spawned particles per spawn make up whole lumps, then scales by
        /// spawns per minute. For example, spawn amount 10, 5 particles per lump, multiplier 1 and
        /// spawn rate 2 give 2 × (60 / 2) = 60.
        /// </summary>
        public double GetParticleLumpsPerMin(DustSO dustType)
        {
            var dustStats = gameStats.ComputedDustStats[dustType.dustTypeId];

            double particlesPerSecond = (float)dustStats.ParticleSpawnAmount / dustStats.ParticlesPerLump;
            particlesPerSecond *= dustStats.ParticlesVacuumedMultiplier;

            // ParticleSpawnRate is used as seconds between spawns, so 60 divided by it is spawns
            // per minute.
            var multiplier = SecondsInMinute / dustStats.ParticleSpawnRate;

            return particlesPerSecond * multiplier;
        }

        public double GetLumpsPerMin(DustSO dustType)
        {
            var dustStats = gameStats.ComputedDustStats[dustType.dustTypeId];
            if (!dustStats.LumpSpawning) return 0;

            // LumpSpawnRate is seconds between lumps, so a rate of 3 gives 20 lumps per minute
            // before the multiplier.
            double lumpsPerMinute = SecondsInMinute / dustStats.LumpSpawnRate;
            lumpsPerMinute *= dustStats.LumpVacuumedMultiplier;

            return lumpsPerMinute;
        }

        public double GetParticlesPerSecond(DustTypeId locationDustTypeId)
        {
            var dustStats = gameStats.ComputedDustStats[locationDustTypeId];
            var particleSpawnAmount = dustStats.ParticleSpawnAmount;
            var particleSpawnRate = dustStats.ParticleSpawnRate;
            var particlesVacuumedMultiplier = dustStats.ParticlesVacuumedMultiplier;
            double particlesPerSecond = particleSpawnAmount / particleSpawnRate;
            return particlesPerSecond * particlesVacuumedMultiplier;
        }

        public double GetLumpsAsParticlesPerSecond(DustTypeId locationDustTypeId)
        {
            var dustStats = gameStats.ComputedDustStats[locationDustTypeId];
            if (!dustStats.LumpSpawning) return 0;
            var lumpSpawnRate = dustStats.LumpSpawnRate;
            var particlesPerLump = dustStats.ParticlesPerLump;
            // This expresses lump spawning in particles. A rate of 2 seconds and 10 particles per
            // lump gives 0.5 × 10 = 5 particles per second, before the multiplier.
            float lumpsPerSecond = 1f / lumpSpawnRate;
            float particlesPerSecond = particlesPerLump * lumpsPerSecond;
            double lumpVacuumedMultiplier = dustStats.LumpVacuumedMultiplier;

            return particlesPerSecond * lumpVacuumedMultiplier;
        }
    }
}
