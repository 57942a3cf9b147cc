/*
 * Binds the graphics controls to static GraphicsSettingsManager properties: Start sets each
 * control from the current value, and each control writes back on change. Target frame rate and
 * VSync are coupled. A TargetFrameRate of -1 means unlimited and is paired with VSyncCount 1 when
 * the cap is disabled, while any frame-rate step forces VSyncCount 0. The dropdown is always
 * updated with SetValueWithoutNotify, so these side changes never re-enter its own listener.
 * OnDropdownClicked fills the open dropdown's item hover panels with VSyncDescriptions once the
 * frame ends.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using _Project.Scripts.Persistence;
using _Project.Scripts.UIScripts.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.SettingsMenu
{
    public class GraphicsSettingsMenuController : MonoBehaviour
    {
        /// <summary>
        /// Indexed by position among the visible dropdown items, so the order must match the vsync
        /// dropdown options, whose index is also the VSyncCount value.
        /// </summary>
        private static readonly List<string> VSyncDescriptions = new()
        {
            "Max FrameRate<br>Very Performance Heavy!",
            "Match Display Refresh Rate",
            "Half of Display Refresh Rate",
            "One Third of Display Refresh Rate",
            "One Quarter of Display Refresh Rate",
        };

        /// <summary>
        /// Floor for stepping: from 20, a Ctrl+right-click (-10) gives Math.Max(15, 10) = 15.
        /// </summary>
        private const int MinTargetFrameRate = 15;
        /// <summary>
        /// Used when stepping starts from unlimited (-1), whichever direction was clicked.
        /// </summary>
        private const int BaseTargetFrameRate = 30;

        [SerializeField]
        private Toggle fullscreenToggle;
        [SerializeField]
        private Toggle fpsToggle;
        [SerializeField]
        private TMP_Dropdown vsyncDropDown;

        [SerializeField]
        private Toggle particleOutlineToggle;

        [SerializeField]
        private Button targetFramerateDisableButton;
        [SerializeField]
        private Button targetFramerateValueButton;
        [SerializeField]
        private MultiClickButton targetFramerateValueMultiClickButton;

        private void Start()
        {
            fullscreenToggle.isOn = GraphicsSettingsManager.Fullscreen;
            fullscreenToggle.onValueChanged.AddListener(
                state => GraphicsSettingsManager.Fullscreen = state
            );

            fpsToggle.isOn = GraphicsSettingsManager.ShowFPS;
            fpsToggle.onValueChanged.AddListener(
                state => GraphicsSettingsManager.ShowFPS = state
            );

            // The dropdown index is used directly as the VSyncCount, both here and in the
            // listener.
            vsyncDropDown.value = GraphicsSettingsManager.VSyncCount;
            vsyncDropDown.onValueChanged.AddListener(
                val =>
                {
                    // Choosing any vsync option first removes the frame-rate cap.
                    DisableTargetFrameRate();
                    // This runs after DisableTargetFrameRate, so the chosen value overrides the
                    // VSyncCount of 1 (and the dropdown's 1) that the call may set.
                    GraphicsSettingsManager.VSyncCount = val;
                    // The shown value is set again silently because DisableTargetFrameRate may
                    // have switched it to 1.
                    vsyncDropDown.SetValueWithoutNotify(val);
                }
            );

            particleOutlineToggle.isOn = GraphicsSettingsManager.ParticleOutline;
            particleOutlineToggle.onValueChanged.AddListener(
                state => GraphicsSettingsManager.ParticleOutline = state
            );

            targetFramerateDisableButton.onClick.AddListener(DisableTargetFrameRate);
            // Left click raises the cap and right click lowers it; both go through
            // ModifyTargetFrameRateBy.
            targetFramerateValueMultiClickButton.AddListener(
                PointerEventData.InputButton.Left,
                () => ModifyTargetFrameRateBy(1)
            );
            targetFramerateValueMultiClickButton.AddListener(
                PointerEventData.InputButton.Right,
                () => ModifyTargetFrameRateBy(-1)
            );

            // The label is written once here and afterwards only by the two methods that change
            // TargetFrameRate.
            SetTargetFrameRateText();
        }

        private void SetTargetFrameRateText()
        {
            // The label shows "Unlimited" for -1 and the number otherwise.
            targetFramerateValueButton.GetComponentInChildren<TextMeshProUGUI>().text =
                GraphicsSettingsManager.TargetFrameRate == -1
                    ? "Unlimited"
                    : GraphicsSettingsManager.TargetFrameRate.ToString();
        }

        private void DisableTargetFrameRate()
        {
            // When the rate is already unlimited this returns early, so the disable button leaves
            // VSync and the dropdown untouched.
            if (GraphicsSettingsManager.TargetFrameRate == -1)
                return;

            GraphicsSettingsManager.TargetFrameRate = -1;

            // Leaving the capped mode restores VSync option 1, kept in step with the dropdown
            // without firing its listener.
            GraphicsSettingsManager.VSyncCount = 1;
            vsyncDropDown.SetValueWithoutNotify(1);

            SetTargetFrameRateText();
        }

        private void ModifyTargetFrameRateBy(int change)
        {
            // Either Control key multiplies the step by ten: a left click with Ctrl on 60 gives
            // 70.
            bool control = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);

            change *= control ? 10 : 1;

            // Every step turns VSync off (option 0), so the dropdown shows the uncapped-by-vsync
            // state while a cap is set.
            GraphicsSettingsManager.VSyncCount = 0;
            vsyncDropDown.SetValueWithoutNotify(0);

            int targetFramerate = GraphicsSettingsManager.TargetFrameRate;
            // From -1 the first click always gives 30; after that the step is added with a floor
            // of 15 and no upper bound in this code.
            GraphicsSettingsManager.TargetFrameRate = targetFramerate == -1
                ? BaseTargetFrameRate
                : Math.Max(MinTargetFrameRate, targetFramerate + change);

            SetTargetFrameRateText();
        }

        public void OnDropdownClicked()
        {
            StartCoroutine(DropDownClickedCoroutine());
        }

        private IEnumerator DropDownClickedCoroutine()
        {
            // The list items are searched only after this frame ends, by which time the opened
            // dropdown list is expected to exist.
            yield return new WaitForEndOfFrame();

            // If the list is not found under this path, no text is changed.
            Transform content = vsyncDropDown.transform.Find("Dropdown List/Viewport/Content");
            if (content == null)
                yield break;

            // Inactive children are filtered out, so i counts only shown items and lines up with
            // the VSyncDescriptions order.
            foreach ((SingleLineHoverPanelInstantiator instantiator, int i) in content
                .GetComponentsInChildren<SingleLineHoverPanelInstantiator>()
                .Where(instantiator => instantiator.gameObject.activeSelf)
                .Select((instantiator, i) => (instantiator, i)))
            {
                instantiator.Text = VSyncDescriptions[i];
            }
        }
    }
}
