namespace _Project.Scripts.Logic
{
    /// <summary>
    /// Per-level steps of the prestige and shop bot upgrades, as the shop descriptions show them;
    /// GameStats applies the same steps when it computes the stats.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Lump sell worth gained per Dust Merchant level: 0.1 is 10% more.
        /// </summary>
        public const float SkillMultiplierImprovement = 0.1f;

        /// <summary>
        /// Dust upgrade discount per Bargaining Skills level: 0.01 is 1% off.
        /// </summary>
        public const float DustShopDiscountLevelBonus = 0.01f;

        /// <summary>
        /// Particles allowed on the ground per Dust Buildup level.
        /// </summary>
        public const int MaxDustBuildupIncrement = 500;

        /// <summary>
        /// Prestige tokens gained per compression level: 0.25 is 25% more.
        /// </summary>
        public const float CoinMultiplierIncrement = 0.25f;

        /// <summary>
        /// Particles and lumps gained per duplicator level: 1 is 100% more.
        /// </summary>
        public const float DustDuplicatorIncrement = 1f;

        /// <summary>
        /// Seconds taken off the shop bot interval per CPU speed level; negative because it
        /// shortens the interval.
        /// </summary>
        public const float AutoBuyerSpeedDecrease = -0.14f;
    }
}
