using _Project.Scripts.Features.Prestige;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Project.Scripts.UIScripts
{
    /// <summary>
    /// Closes the menu it sits on when the player clicks outside of it.
    /// </summary>
    public class CloseOnContextLoss : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private bool pointerInside;
        private int openedFrame;

        public void OnPointerEnter(PointerEventData eventData)
        {
            pointerInside = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            pointerInside = false;
        }

        private void OnEnable()
        {
            // The click that opened the menu is not one outside of it.
            openedFrame = Time.frameCount;
        }

        private void OnDisable()
        {
            // Closing gives no pointer exit, so the next opening starts from outside.
            pointerInside = false;
        }

        private void Update()
        {
            // Like EscapeClose, nothing closes during prestige.
            if (!Input.GetMouseButtonDown(0) || pointerInside || Time.frameCount == openedFrame ||
                PrestigeManager.IsPrestiging) return;
            gameObject.SetActive(false);
        }
    }
}
