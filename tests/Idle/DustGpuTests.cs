using System;
using System.Collections.Generic;
using _Project.Scripts;
using _Project.Scripts.AVA;
using _Project.Scripts.Dust;
using _Project.Scripts.Features.Spawner;
using _Project.Scripts.Locations;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Player;
using _Project.Scripts.ScriptableObjects;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.ScriptableObjects.Vacuums;
using _Project.Scripts.Shops.Manager;
using _Project.Scripts.Shops.Manager.IGP;
using _Project.Scripts.Statistics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Idle
{
    /// <summary>
    /// Vacuuming dust through the GPU stand-in: the spawner queues dust, DustShaderManager spawns it
    /// into the particle buffer and steps it with the attract points of AttractPointManager, and the
    /// read-back counts become stored particles and lumps.
    /// </summary>
    public class DustGpuTests
    {
        /// <summary>
        /// The dust pieces as the main scene joins them, on a map of mapSize x mapSize centred on the
        /// origin, with one common dust type and the player's vacuum at playerPosition. Returns the
        /// common dust and the player; the stats are computed (as after a load) so the spawner runs.
        /// </summary>
        private static (DustSO dust, GameObject player, DustParticleSpawner spawner) DustWorld(
            float mapSize, Vector3 playerPosition, bool expertPack = false)
        {
            Host.Reset();
            var dust = ScriptableObject.CreateInstance<DustSO>();
            dust.dustTypeId = DustTypeId.CommonDust;
            dust.unlocked = true;
            var map = ScriptableObject.CreateInstance<Dimension2D>();
            map.width = map.height = mapSize;

            var nozzle = Host.Prefab("Nozzle");
            var nozzleType = typeof(AttractPointController).GetNestedType("AttractPointInfo", System.Reflection.BindingFlags.NonPublic);
            nozzle.AddComponent<AttractPointController>().Set("attractPoints", new[] { Activator.CreateInstance(nozzleType) });
            var vacuum = ScriptableObject.CreateInstance<VacuumSO>();
            vacuum.gamePrefab = nozzle;
            vacuum.attractRadius = 3;
            vacuum.attractForce = 300;
            vacuum.angle = 180;

            var game = new GameObject("Game");
            game.SetActive(false);
            var dustManager = game.AddComponent<DustManager>().Set("DustTypes", new List<DustSO> { dust });
            var worldInfo = game.AddComponent<WorldInfo>().Set("worldDimension", map);
            game.AddComponent<LocationManager>();
            var settings = game.AddComponent<GameplaySettingsManager>();
            // Kept inactive (its Awake wants the currency and mouse-follow pieces): the spawner only reads its
            // dust statistics, empty here, so this is not a new game's first batch.
            var statistics = new GameObject("Statistics");
            statistics.SetActive(false);
            var shops = game.AddComponent<ShopManager>().Set("dustManager", dustManager)
                .Set("spriteStackSO", ScriptableObject.CreateInstance<SpriteStackSO>());
            var igp = game.AddComponent<IGPShopManager>().Set("HasExpertPack", expertPack);
            var gameStats = game.AddComponent<GameStats>().Set("shopManager", shops).Set("dustManager", dustManager)
                .Set("igpShopController", igp);
            game.AddComponent<GutterController>().Set("gameStats", gameStats).Set("gutterImage", game.GetComponent<Image>());
            var player = new GameObject("Player");
            player.transform.SetParent(game.transform);
            var playerVacuum = player.AddComponent<PlayerVacuum>()
                .Set("vacuumPivot", new GameObject("Pivot", typeof(RectTransform)).GetComponent<RectTransform>());
            game.AddComponent<VacuumManager>().Set("Vacuums", new List<VacuumSO> { vacuum });
            game.AddComponent<AVAManager>().Set("gameplaySettingsManager", settings);
            game.AddComponent<AttractPointManager>().Set("playerVacuum", playerVacuum);
            var shader = game.AddComponent<DustShaderManager>();
            shader.mesh = Resources.Load<Mesh>("DustMesh");
            shader.instancedMaterial = Resources.Load<Material>("DustMaterial");
            shader.dustCompute = Resources.Load<ComputeShader>("DustCompute");
            shader.worldInfo = worldInfo;
            shader.dustManager = dustManager;
            var spawner = game.AddComponent<DustParticleSpawner>()
                .Set("globalStatisticsManager", statistics.AddComponent<GlobalStatisticsManager>());
            spawner.dustShaderManager = shader;
            spawner.dustManager = dustManager;
            spawner.gameStats = gameStats;
            game.SetActive(true);
            Host.Step();
            Assert.Empty(Host.Errors);
            player.transform.position = playerPosition;
            gameStats.UpdateGameStats();
            return (dust, player, spawner);
        }

        [Fact]
        public void DustLyingFarFromTheVacuumStaysAndIsCollectedIntoLumpsOnceTheVacuumComes()
        {
            var (dust, player, spawner) = DustWorld(2, new Vector3(50, 0));
            Host.Run(5);
            Assert.True(spawner.DustOnMap >= 64, $"dust on the map: {spawner.DustOnMap}");
            Assert.Equal(0, dust.StoredParticles);
            Assert.Equal(0, dust.StoredLumps);

            player.transform.position = Vector3.zero;
            Host.Run(5);
            Assert.True(dust.StoredLumps >= 1, $"lumps {dust.StoredLumps}, particles {dust.StoredParticles}");
            Assert.True(spawner.DustOnMap < 64, $"dust on the map: {spawner.DustOnMap}");
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WithTheGutterDustLeavingTheMapIsCollected()
        {
            var (dust, _, _) = DustWorld(0.5f, new Vector3(50, 0), expertPack: true);
            Host.Run(5);
            Assert.True(dust.StoredParticles + dust.StoredLumps > 0);
            Assert.Empty(Host.Errors);
        }
    }
}
