/*
 * Blocks the save buttons when the GPU lacks support. If compute shaders or shader level 50 are
 * missing, it makes every button under saveButtonParent non-interactive and shows an overlay.
 * OnBypass lets the player override the check after confirming a warning.
 */
using _Project.Scripts.UIScripts.HUD;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.WelcomeScreenScripts
{
    public class ShaderChecker : MonoBehaviour
    {
        [SerializeField] private GameObject saveButtonParent;
        [SerializeField] private GameObject gpuUnsupportedOverlay;

        private bool isGpuSupported;

        private ConfirmationDialog confirmationDialog;

        private void Start()
        {
            // A graphicsShaderLevel of 50 corresponds to shader model 5.0.
            isGpuSupported = SystemInfo.supportsComputeShaders && SystemInfo.graphicsShaderLevel >= 50;
            SetOverlay();
        }

        public void OnBypass()
        {
            confirmationDialog = ConfirmationDialogCreator.CreateDialog(
                "Warning! You are about to bypass the shader check. This may cause the game to crash or produce unexpected results. " +
                "Are you sure you want to continue?");
            confirmationDialog.OnConfirm += () =>
            {
                isGpuSupported = true;
                SetOverlay();
            };
        }

        private void SetOverlay()
        {
            // GetComponentsInChildren skips inactive children by default. Only buttons that exist
            // and are active when this runs are changed.
            foreach (var button in saveButtonParent.GetComponentsInChildren<Button>())
            {
                button.interactable = isGpuSupported;
            }
            
            gpuUnsupportedOverlay.SetActive(!isGpuSupported);
        }
    }
}
