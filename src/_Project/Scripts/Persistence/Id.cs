/*
 * Declares the game's identifier enums inside one nested Id namespace. The global alias lets any
 * file write Id.SettingId and the like without a using. No member has an explicit value, so each
 * enum's underlying values run from 0 in declaration order, and default(T) is always the first
 * member. Inserting or reordering members therefore shifts the number of every later member for
 * any code that stores or compares the numeric value.
 */
global using Id = _Project.Scripts.Persistence.Id;
namespace _Project.Scripts.Persistence
{
    namespace Id
    {
        public enum AVAShopItemId
        {
            Size,
            Speed,
            Suction,
            Angle,
            Objects,
        }

        /// <summary>
        /// Undefined is 0, so an unset AchievementId reads as Undefined.
        /// </summary>
        public enum AchievementId
        {
            Undefined,
            UnlockDust,
            UnlockFirstVacuum,
            UnlockFirstAVA,
            GameTime,
            UnlockFirstLocation,
            Prestiges,
            ClickDiscord,
            ClickReddit,
            ClickWebsite,
            RobotCharacter,
            SupporterShopOpen,
            RideAnAVA,
            FirstPrestige,
            UnlockManagers,
            AcademyHire,
            OwnManagers,
            MergeManagers,
            SixStarManager,
            OwnEnthusiast,
            OwnExpert,
            BuyTokens,
            OwnTenAvas,
            MaxedAvas,
            ManagerAllLocations,
            Spinner,
            Session2Hours,
            Session8Hours,
            Session24Hours,
            IdleManagers,
            ActiveManagers,
            OpenCommonChests,
            OpenGoldenChest,
            ExceedChestStorageCapacity
        }

        public enum CharacterId
        {
            Male,
            Female,
            Robot
        }

        /// <summary>
        /// Unknown is first, so default(ChestId) is Unknown rather than a real chest.
        /// </summary>
        public enum ChestId
        {
            Unknown,
            Common,
            Golden
        }

        /// <summary>
        /// Storage and AVA-collect upgrades alternate for Common and Golden, so the Golden entries
        /// sit at 2 and 3.
        /// </summary>
        public enum ChestShopItemId
        {
            ChestStorageCommon,
            AVACollectCommon,
            ChestStorageGolden,
            AVACollectGolden,
            SpawnRate,
            GoldenProbability,
            ChestBuildup
        }

        public enum CurrencyId
        {
            Money,
            VacuumTokens,
            CompressedDustTokens
        }

        public enum DustShopItemId
        {
            UnlockNextDust,
            ParticleSize,
            SpawnRate,
            Carpet,
            LumpSpawning,
            AVA,
            Prestige
        }

        /// <summary>
        /// Fourteen dust types; CommonDust is 0 and therefore the default.
        /// </summary>
        public enum DustTypeId
        {
            CommonDust,
            Dirt,
            SandDust,
            GrassPollen,
            RoadDust,
            Sawdust,
            CoalDust,
            ConstructionDust,
            MoonDust,
            MarsDust,
            AsteroidDust,
            StarDust,
            CosmicDust,
            RocketDust
        }

        /// <summary>
        /// Has a single member, Tokens, with value 0.
        /// </summary>
        public enum GlobalSaveFileSectionId
        {
            Tokens
        }

        /// <summary>
        /// Six Enthusiast benefits, then seven Expert ones; only the Expert group has
        /// DustValueMultiplier. Gutter is last, at 13.
        /// </summary>
        public enum IGPBenefitId
        {
            DustMultiplierEnthusiast,
            PrestigeTokenMultiplierEnthusiast,
            OfflineTimeMultiplierEnthusiast,
            DustBuildupMultiplierEnthusiast,
            VacuumTokenBundleEnthusiast,
            DailyVacuumTokenEnthusiast,
            DustMultiplierExpert,
            PrestigeTokenMultiplierExpert,
            OfflineTimeMultiplierExpert,
            DustBuildupMultiplierExpert,
            DustValueMultiplierExpert,
            VacuumTokenBundleExpert,
            DailyVacuumTokenExpert,
            Gutter
        }

        /// <summary>
        /// Undefined is last, at 6, so default(IGPShopItemId) is VacuumEnthusiast, not Undefined.
        /// </summary>
        public enum IGPShopItemId
        {
            VacuumEnthusiast,
            VacuumExpert,
            VacuumTokens1,
            VacuumTokens2,
            VacuumTokens3,
            VacuumTokens4,
            Undefined
        }

        public enum InstanceId
        {
            Main
        }

        /// <summary>
        /// Undefined is 0, followed by twelve locations running from Home to Cosmic.
        /// </summary>
        public enum LocationId
        {
            Undefined,
            Home,
            Neighbour,
            Lawn,
            Road,
            Sawmill,
            Mine,
            Spaceport,
            Moon,
            Mars,
            Asteroid,
            Star,
            Cosmic
        }

        public enum MenuId
        {
            Settings,
            Statistics,
            Skins,
            GravityWell,
            IGPBenefits,
            DailyReward,
            OfflineRewards,
            DustMenu,
            Achievements,
            ManagerMergeMenu
        }
        
        public enum NumberNotationId
        {
            AA,
            Scientific,
            Letters,
            ShortScale
        }

        /// <summary>
        /// Undefined is 0 and is the default; the four real sections follow.
        /// </summary>
        public enum PlayerDataSectionId
        {
            Undefined,
            CurrentVacuum,
            Character,
            DistanceMoved,
            VacuumEnabled
        }

        /// <summary>
        /// The four InfinityCapsule entries take values 6 to 9, and ExtraManagerSlot is 10.
        /// </summary>
        public enum PremiumShopItemId
        {
            KeepVacuums,
            MovementSpeed,
            LumpSellMultiplier,
            ParticleMultiplier,
            PrestigeCoinMultiplier,
            OfflineTime,
            InfinityCapsule1,
            InfinityCapsule2,
            InfinityCapsule3,
            InfinityCapsule4,
            ExtraManagerSlot
        }

        public enum PrestigeShopItemId
        {
            Locations,
            LumpSellMultiplier,
            DustShopDiscount,
            DustBuildup,
            PrestigeCoinMultiplier,
            Managers,
            ShopAutomation,
        }

        /// <summary>
        /// Sixteen section ids, Instances (0) to Locations (15).
        /// </summary>
        public enum SaveFileSectionId
        {
            Instances,
            Resources,
            Shops,
            Currencies,
            PlayerData,
            GlobalStatistics,
            PrestigeStatistics,
            Time,
            Hotkeys,
            Achievements,
            Managers,
            IGP,
            Chests,
            ShopAutomationManager,
            Timers,
            Locations
        }

        /// <summary>
        /// For example, AVAsEnabled is 13, the value AVAManager compares against when a setting
        /// changes.
        /// </summary>
        public enum SettingId
        {
            Undefined,
            MasterVolume,
            MusicVolume,
            SoundEffectsVolume,
            NumberNotation,
            FullScreen,
            VSyncCount,
            ShowFPS,
            ExclamationMarks,
            AutosaveNotifications,
            QuantityDropdown,
            DustBuildupPanel,
            PartialQuantities,
            AVAsEnabled,
            PersistentExclamationMarks,
            DustParticleOutline,
            TargetFrameRate,
            Debug,
        }
        
        public enum ShopAutomationShopItemId
        {
            AutoBuyerSpeed,
            AvaAutoBuyer
        }

        /// <summary>
        /// Undefined is 0, so an unset ShopId never matches a real shop.
        /// </summary>
        public enum ShopId
        {
            Undefined,
            AVAShop,
            PremiumShop,
            IGPShop,
            VacuumShop,
            PrestigeShop,
            LocationShop,
            DustDepositShop,
            ManagerShop,
            ChestShop,
            ShopAutomationShop,
        }

        public enum SoundEffectId
        {
            VacuumOn,
            VacuumOff,
            VacuumLoop,
            VacuumCrackle,
            LumpVacuumed,
            TokenVacuumed,
            ButtonClick
        }

        public enum StatisticsSectionId
        {
            Undefined,
            StartTime,
            MoneyEarned,
            DustStatistics,
            VacuumTokens,
            CompressedDustTokens,
            DistanceTravelled,
            Prestiges,
            TimeTravelled,
            CollectedChests,
            OpenedChests
        }

        /// <summary>
        /// The order here differs from the field order in TimeModel: InGameTime is 2 here.
        /// </summary>
        public enum TimeDataId
        {
            GameStartTime,
            PrestigeStartTime,
            InGameTime,
            InGamePrestigeTime,
            LastDailyRewardClaimed,
            LastLogoutTime,
            TotalTimeLapsedMinutes
        }

        /// <summary>
        /// Fourteen vacuums, BeginnerVacuum being 0 and the default.
        /// </summary>
        public enum VacuumId
        {
            BeginnerVacuum,
            BasicStick,
            AdvancedStick,
            BasicUpright,
            AdvancedUpright,
            BasicBackpack,
            AdvancedBackpack,
            MegaAVA,
            BasicPushableSweeper,
            AdvancedPushableSweeper,
            RideOnSweeper,
            DustMagnet,
            BlackHole,
            Singularity
        }
    }
}
