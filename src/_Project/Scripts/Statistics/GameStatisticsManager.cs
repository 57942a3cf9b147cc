/*
 * Builds the rows for the current session from live scene objects: game stats, the two spawners,
 * the chest spawner and the tutorial state. Nothing is counted here. Each enumeration of
 * GetStatistics reads current values, so the text reflects the moment the list is built. The
 * references are found in Start, so GetStatistics needs Start to have run and each of those
 * objects to exist in the scene.
 */
using System.Collections.Generic;
using _Project.Scripts.Features.Spawner;
using _Project.Scripts.Features.Spawner.Chests;
using _Project.Scripts.Features.Spawner.Lumps;
using _Project.Scripts.Features.Tutorial;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts.Numbers;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.Statistics
{
    public class GameStatisticsManager : MonoBehaviour, IStatisticsProvider
    {
        private GameStats gameStats;

        private LumpSpawner lumpSpawner;

        private DustParticleSpawner dustParticleSpawner;

        private ChestSpawner chestSpawner;

        private TutorialManager tutorialManager;

        /// <summary>
        /// The references are searched for once here. An object created later in the scene is not
        /// picked up.
        /// </summary>
        void Start()
        {
            gameStats = FindObjectOfType<GameStats>();

            lumpSpawner = FindObjectOfType<LumpSpawner>();
            dustParticleSpawner = FindObjectOfType<DustParticleSpawner>();
            chestSpawner = FindObjectOfType<ChestSpawner>();
            tutorialManager = FindObjectOfType<TutorialManager>();
        }

        public string GetTitle()
        {
            return "Game Statistics";
        }

        /// <summary>
        /// Seven rows always come first in this order; the chest timer row is added only after the
        /// initial tutorial is done.
        /// </summary>
        public IEnumerable<IdObject<string, string>> GetStatistics()
        {
            yield return new IdObject<string, string>("SessionTime",
                "Session time: " + GameTimeTracker.SessionTimeFormatted + " <sprite name=\"ClockIcon\">");
            yield return new IdObject<string, string>("Max Offline Time",
                "Max Offline Time: " + FormatTime(gameStats.MaxOfflineTimeMinutes) + " <sprite name=\"ClockIcon\">");
            yield return new IdObject<string, string>("Max Particles on Ground",
                "Max Particles on Ground: " + NumberNotationManager.Instance.FormatNumber(gameStats.MaxParticlesOnGround, "N0") +
                " <sprite name=\"CommonDustParticleFontIcon\"> Current: " + NumberNotationManager.Instance.FormatNumber(dustParticleSpawner.DustOnMap, "N0"));
            yield return new IdObject<string, string>("Max Lumps on Ground",
                "Max Lumps on Ground: " + NumberNotationManager.Instance.FormatNumber(gameStats.MaxLumpsOnGround, "N0") + " <sprite name=\"CommonDustFontIcon\"> Current: " + NumberNotationManager.Instance.FormatNumber(lumpSpawner.CurrentLumpsOnGround, "N0"));
            yield return new IdObject<string, string>("Compressed Dust Token Multiplier",
                "Compressed Dust Token Multiplier: " + NumberNotationManager.Instance.FormatNumber(gameStats.PrestigeTokenMultiplier, "N0") +
                "x <sprite name=\"CompressedDustToken\">");
            yield return new IdObject<string, string>("Money Multiplier",
                "Money Multiplier: " + NumberNotationManager.Instance.FormatNumber(gameStats.MoneyMultiplier, "N0") +
                "x <sprite name=\"MoneySimple\">");
            yield return new IdObject<string, string>("Player Speed",
                "Player Speed: " + NumberNotationManager.Instance.FormatNumber(gameStats.PlayerMovementSpeed, "N0") +
                " <sprite name=\"ShoeIconNoStripes\">");

            // The chest row is left out until this flag is set.
            if (tutorialManager.InitialTutorialCompleted)
            {
                // The interval is read as seconds and shown as minutes and seconds within the
                // hour; for example, 125 shows as 02:05.
                yield return new IdObject<string, string>("Time Till Next Chest",
                    $"Time Till Next Chest: {System.TimeSpan.FromSeconds(chestSpawner.GetRunningInterval(ChestId.Common)):mm\\:ss} <sprite name=\"CommonChest\">");
            }
        }

        /// <summary>
        /// Splits a minute count with integer division; for example, 135 gives "2h 15m" and 59
        /// gives "0h 59m". This is public and static, and the all-time statistics reuse it for time
        /// travelled.
        /// </summary>
        public static string FormatTime(int totalMinutes)
        {
            int hours = totalMinutes / 60;
            int minutes = totalMinutes % 60;
            return $"{hours}h {minutes}m";
        }
    }
}
