/*
 * Keeps one persistent creator and builds confirmation dialogs from its prefab on request. The
 * first instance becomes _instance and survives scene loads, and later copies destroy themselves.
 * CreateDialog needs that instance and a scene object named "Canvas". It reparents the dialog
 * under the canvas and stretches it to its anchors.
 */
using UnityEngine;

namespace _Project.Scripts.UIScripts.HUD
{
    public class ConfirmationDialogCreator : MonoBehaviour
    {
        public GameObject confirmationDialogPrefab;
        
        private static ConfirmationDialogCreator _instance;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
                return;
            }

            Destroy(gameObject);
        }

        public static ConfirmationDialog CreateDialog(string text = "Are you sure?")
        {
            ConfirmationDialog dialog = Instantiate(_instance.confirmationDialogPrefab, _instance.transform.position, Quaternion.identity).GetComponent<ConfirmationDialog>();
            dialog.SetText(text);
            Transform dialogTransform = dialog.transform;
            dialogTransform.SetParent(GameObject.Find("Canvas").GetComponent<Canvas>().transform);
            dialogTransform.localScale = Vector3.one;
            RectTransform dialogRect = dialogTransform.GetComponent<RectTransform>();
            // With both offsets at zero, the rect's edges sit exactly on its anchors.
            dialogRect.offsetMin = Vector2.zero;
            dialogRect.offsetMax = Vector2.zero;

            return dialog;
        }
    }
}
