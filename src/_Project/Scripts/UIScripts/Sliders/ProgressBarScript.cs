/*
 * Eases a Slider toward the last target set through SetProgressbar, and emits a burst of 10
 * particles from a child particle system whenever that target goes down.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Sliders
{
    public class ProgressBarScript : MonoBehaviour
    {
        private Slider slider;
        private bool finishAnimation;
        private float lastTarget;

        private int dustVacuumedTrimmed;
        private double percentage;

        private void Start()
        {
            slider = GetComponent<Slider>();
        }

        private void Update()
        {
            // Covers deltaTime times 10 of the remaining gap each frame, about a sixth at 60 fps.
            slider.value = Mathf.Lerp(slider.value, (float)percentage, Time.deltaTime * 10f);
        }

        public void SetProgressbar(double percentage)
        {
            if (percentage < this.percentage)
            {
                GetComponentInChildren<ParticleSystem>().Emit(10);
            }

            this.percentage = percentage;
        }
    }
}
