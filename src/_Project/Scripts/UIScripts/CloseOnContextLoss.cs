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

        public void OnPointerEnter(PointerEventData eventData)
        {
            pointerInside = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            pointerInside = false;
        }

        private void OnDisable()
        {
            // Closing gives no pointer exit, so the next opening starts from outside.
            pointerInside = false;
        }

        private void Update()
        {
            // Like EscapeClose, nothing closes during prestige.
            if (!Input.GetMouseButtonDown(0) || pointerInside || PrestigeManager.IsPrestiging) return;
            gameObject.SetActive(false);
        }
    }
}
