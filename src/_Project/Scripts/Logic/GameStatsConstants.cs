namespace _Project.Scripts.Logic
{
    /// <summary>
    /// Spawn interval formulas. Each level raises the spawn rate (spawns per second) by the same
    /// share of the starting rate, so the interval in seconds is the starting interval divided by
    /// (1 + level * share).
    /// </summary>
    public static class GameStatsConstants
    {
        /// <summary>
        /// Max level of the dust shop Spawn Rate item; the interval reaches the dust's max rate
        /// there.
        /// </summary>
        private const int SpawnRateMaxLevel = 50;

        /// <summary>
        /// Seconds between lumps at the first Lump Spawning level.
        /// </summary>
        private const float LumpBaseSpawnRate = 10f;

        /// <summary>
        /// Levels above the first of the 20-level Lump Spawning item; each adds 1/19 (5.263158%)
        /// of the starting rate, so the last level spawns twice as often as the first.
        /// </summary>
        private const int LumpSpawnRateLevels = 19;

        /// <summary>
        /// Example: base 1 and max 0.2 give 1 second at level 0, 0.33 seconds at level 25 and 0.2
        /// seconds at level 50.
        /// </summary>
        public static float ParticleSpawnRate(float baseRate, float maxRate, int level)
        {
            return baseRate / (1 + level * RateSharePerLevel(baseRate, maxRate));
        }

        /// <summary>
        /// Example: base 1 and max 0.2 give 8% per level.
        /// </summary>
        public static double ParticleSpawnRatePercentagePerLevel(float baseRate, float maxRate)
        {
            return RateSharePerLevel(baseRate, maxRate) * 100d;
        }

        /// <summary>
        /// Takes the level counted from the first Lump Spawning level, so 0 is the first level.
        /// Without lump spawning GameStats passes -1, which gives a longer, still positive
        /// interval that nothing spawns on.
        /// </summary>
        public static float LumpSpawnRate(int level)
        {
            return LumpBaseSpawnRate / (1 + level / (float)LumpSpawnRateLevels);
        }

        private static float RateSharePerLevel(float baseRate, float maxRate)
        {
            return (baseRate / maxRate - 1) / SpawnRateMaxLevel;
        }
    }
}
