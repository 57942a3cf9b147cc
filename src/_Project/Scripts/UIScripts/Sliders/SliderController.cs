/*
 * Base for HUD sliders. Awake wires up the text, progress bar, fill and particle system by fixed
 * child names, so renaming SpriteStack, SliderStack, Text, SliderCanvas, Slider, Fill Area, Fill
 * or Particle System breaks it. Subclasses must call base.Start, which subscribes to
 * number-notation changes. Those changes call RefreshText until OnDestroy, even while the object
 * is disabled.
 */
using _Project.Scripts.Persistence;
using _Project.Scripts.Persistence.Id;
using _Project.Scripts.UIScripts.SpriteUtil;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Sliders
{
    public abstract class SliderController : MonoBehaviour
    {
        public TextMeshProUGUI sliderText;

        protected Transform sliderFill;
        protected ParticleSystem particleSystemSlider;
        protected ProgressBarScript progressBarScript;
        protected SpriteStack spriteStack;

        private void Awake()
        {
            spriteStack = transform.Find("SpriteStack").GetComponent<SpriteStack>();

            var sliderStack = transform.Find("SliderStack");
            // This overwrites any inspector value of the public sliderText field.
            sliderText = sliderStack.Find("Text").GetComponent<TextMeshProUGUI>();

            var sliderCanvas = sliderStack.Find("SliderCanvas").Find("Slider");
            progressBarScript = sliderCanvas.GetComponent<ProgressBarScript>();

            var fillArea = sliderCanvas.Find("Fill Area");
            sliderFill = fillArea.Find("Fill");
            particleSystemSlider = fillArea.Find("Particle System").GetComponent<ParticleSystem>();
        }

        protected virtual void Start()
        {
            GameplaySettingsManager.OnNumberNotationChanged += OnNumberNotationChanged;
        }

        protected virtual void OnDestroy()
        {
            GameplaySettingsManager.OnNumberNotationChanged -= OnNumberNotationChanged;
        }

        private void OnNumberNotationChanged(NumberNotationId id)
        {
            RefreshText();
        }

        protected abstract void RefreshText();
    }
}
