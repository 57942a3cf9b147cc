/*
 * Shows a panel from panelPrefab while the pointer is over this UI element, and destroys it when
 * the pointer leaves or the component is disabled. The panel is placed at this object's position
 * plus instantiationOffset, drawn on the "GameObjects" sorting layer, parented here and announced
 * through OnHoverPanelInstantiated. Subclasses that build their own panel must assign
 * InstantiatedPanel so that cleanup still finds it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Project.Scripts.UIScripts.HUD
{
    public class HoverPanelInstantiator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public GameObject panelPrefab;
        public Vector3 instantiationOffset = new Vector3(0, 0.15f, 0);
        public GameObject InstantiatedPanel { get; private protected set; }
        
        public event Action<GameObject> OnHoverPanelInstantiated;
        
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            InstantiatedPanel = Instantiate(panelPrefab, transform.position + instantiationOffset, Quaternion.identity);
            InstantiatedPanel.GetComponent<Canvas>().sortingLayerName = "GameObjects";
            InstantiatedPanel.transform.SetParent(transform);
            // SetParent keeps the panel's world scale, so the local scale is reset to one
            // afterwards.
            InstantiatedPanel.transform.localScale = Vector3.one;
            
            InvokeOnHoverPanelInstantiated(InstantiatedPanel);
        }

        protected void InvokeOnHoverPanelInstantiated(GameObject panel)
        {
            OnHoverPanelInstantiated?.Invoke(panel);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            DestroyPanel();
        }
        
        public bool IsPanelInstantiated()
        {
            return InstantiatedPanel != null;
        }
        
        private void OnDisable()
        {
            DestroyPanel();
        }

        private void DestroyPanel()
        {
            if (InstantiatedPanel != null)
            {
                Destroy(InstantiatedPanel);
            }
            InstantiatedPanel = null;
        }
    }
}
