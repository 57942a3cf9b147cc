using System;
using System.Linq;
using _Project.Scripts.Features.Chests;
using _Project.Scripts.Features.Prestige;
using _Project.Scripts.Features.Spawner;
using _Project.Scripts.Features.Spawner.Chests;
using _Project.Scripts.Features.Spawner.Lumps;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.Statistics;
using _Project.Scripts.UIScripts.Numbers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.HUD
{
    public class BuildUpPanelController : MonoBehaviour, IPrestigeable
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private LayoutElement layoutElement;

        [SerializeField] private ChestManager chestManager;
        [SerializeField] private GlobalStatisticsManager globalStatisticsManager;
        [SerializeField] private GameStats gameStats;

        [SerializeField] private DustParticleSpawner dustParticleSpawner;
        [SerializeField] private LumpSpawner lumpSpawner;
        [SerializeField] private ChestSpawner chestSpawner;

        [SerializeField] private TextMeshProUGUI particlesText;
        [SerializeField] private TextMeshProUGUI lumpsText;
        [SerializeField] private TextMeshProUGUI chestText;

        private bool resetWidth;

        private void Awake()
        {
            GameTimeTracker.OnSecond += OnSecond;
        }

        private void OnDestroy()
        {
            GameTimeTracker.OnSecond -= OnSecond;
        }

        private void Start()
        {
            OnSecond();
        }

        private void OnSecond()
        {
            particlesText.text =
                $"<sprite name=\"CommonDustParticleFontIcon\"> {NumberNotationManager.Instance.FormatNumber(dustParticleSpawner.DustOnMap, format: "N0")}/{NumberNotationManager.Instance.FormatNumber(gameStats.MaxParticlesOnGround, format: "N0")}";
            lumpsText.text =
                $"<sprite name=\"CommonDustFontIcon\"> {NumberNotationManager.Instance.FormatNumber(lumpSpawner.CurrentLumpsOnGround, format: "N0")}/{NumberNotationManager.Instance.FormatNumber(gameStats.MaxLumpsOnGround, format: "N0")}";
            bool show = chestManager.HasUnopenedChests() ||
                        globalStatisticsManager.CollectedChests.Sum(pair => pair.Value) > 0;
            chestText.gameObject.SetActive(show);
            if (show)
            {
                chestText.text =
                    $"<sprite name=\"CommonChest\"> {NumberNotationManager.Instance.FormatNumber(chestSpawner.CurrentChestsOnGround, format: "N0")}/{NumberNotationManager.Instance.FormatNumber(gameStats.ChestStats.MaxChestsOnGround, format: "N0")} ({TimeSpan.FromSeconds(chestSpawner.GetRunningInterval(ChestId.Common)):mm\\:ss})";
            }

            layoutElement.minWidth = resetWidth ? 0 : rectTransform.rect.width;
            resetWidth = false;
        }

        public void OnPrestige()
        {
            resetWidth = true;
        }
    }
}
