/*
 * Displays one dust type: the text shows stored lumps, and the progress bar shows how far the
 * stored particles are toward a lump. SetDustOptions must assign the dust type before Start runs,
 * because Start subscribes to the dust type's particle and lump events and draws the initial
 * state. Once a save is loaded, the child hotkey label is keyed to the dust type id. Clicking
 * opens that dust type's menu.
 */
using _Project.Scripts.Logic;
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.ScriptableObjects.Dust;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.UIScripts.HUD.ExclamationController;
using _Project.Scripts.UIScripts.Menus;
using _Project.Scripts.UIScripts.Numbers;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Sliders
{
    public class DustSliderController : SliderController
    {
        [SerializeField]
        private ExclamationDustSliderController exclamationController;
        
        private DustSO dustType;
        private GameStats gameStats;

        protected override void Start()
        {
            base.Start();
            gameStats = FindObjectOfType<GameStats>();

            dustType.OnParticleAmountChanged += OnParticleAmountChanged;
            dustType.OnLumpAmountChanged += OnLumpAmountChanged;

            UpdateSlider();
            SetLumpAmount(dustType.StoredLumps);


            // If loading has already finished, OnLoad runs at once; otherwise it waits for the
            // load event and then unsubscribes itself, so it runs once.
            if (SaveManager.IsLoaded)
            {
                OnLoad();
                return;
            }

            SaveManager.OnLoadEvent += OnLoad;
        }

        protected override void RefreshText()
        {
            sliderText.text = NumberNotationManager.Instance.FormatNumber(dustType.StoredLumps, "N0");
        }

        private void OnEnable()
        {
            // Until a dust type is assigned there is nothing to subscribe to; Start makes the
            // first subscription.
            if (dustType == null)
            {
                return;
            }

            dustType.OnParticleAmountChanged += OnParticleAmountChanged;
            dustType.OnLumpAmountChanged += OnLumpAmountChanged;
        }

        private void OnLoad()
        {
            GetComponentInChildren<HotkeyUILabel>().HotkeyId = dustType.dustTypeId.ToString();
            SaveManager.OnLoadEvent -= OnLoad;
        }

        private void OnDisable()
        {
            dustType.OnParticleAmountChanged -= OnParticleAmountChanged;
            dustType.OnLumpAmountChanged -= OnLumpAmountChanged;
        }

        private void OnParticleAmountChanged(DustSO dustSO, double changedBy, double particlesBeforeCompression,
            double totalParticlesAfterCompression)
        {
            UpdateSlider();
        }


        private void OnLumpAmountChanged(DustSO dustSO, double changedBy, double totalLumps)
        {
            SetLumpAmount(totalLumps);
        }

        private void SetLumpAmount(double lumps)
        {
            sliderText.text = NumberNotationManager.Instance.FormatNumber(lumps, "N0");
        }

        private void UpdateSlider()
        {
            // Example: 250 stored particles at 1000 particles per lump set the bar to 0.25.
            progressBarScript.SetProgressbar((float)dustType.StoredParticles /
                                             gameStats.ComputedDustStats[dustType.dustTypeId]
                                                 .ParticlesPerLump);
        }

        public void SetDustOptions(DustSO dustSo)
        {
            dustType = dustSo;
            exclamationController.SetDustType(dustSo);

            // Recolours and rebuilds the sprite stack, then tints the fill image and the particle
            // start colour; the main module is a handle, so setting it through the local changes
            // the system.
            spriteStack.UpdateColors(dustSo);
            sliderFill.GetComponent<UnityEngine.UI.Image>().color = dustSo.fillColor;
            var main = particleSystemSlider.main;
            main.startColor = dustSo.fillColor;
        }

        public void OnClick()
        {
            FindObjectOfType<MenuManager>().OpenDustMenu(dustType.dustTypeId);
        }
    }
}
