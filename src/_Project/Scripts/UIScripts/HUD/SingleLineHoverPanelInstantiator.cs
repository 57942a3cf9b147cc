/*
 * Replaces the base hover panel with one line of text. The text is Text if set, otherwise the
 * MenuSO's Title; if neither is available, no panel is created. Sorting order, raycast behaviour,
 * anchors and pivot come from serialized fields before the panel is parented here.
 * InstantiatedPanel is still assigned and the base event still raised, so the inherited exit and
 * disable handling destroys the panel.
 */
using _Project.Scripts.ScriptableObjects.Resources.Menus;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.HUD
{
    public class SingleLineHoverPanelInstantiator : HoverPanelInstantiator
    {
        [SerializeField] private Vector2 anchorMin = new Vector2(0f, 0f);
        [SerializeField] private Vector2 anchorMax = new Vector2(0f, 0f);
        [SerializeField] private Vector2 pivot = new Vector2(0f, 0f);
        [SerializeField] private bool allowHoverOnPanel = true;
        [SerializeField] private int orderInLayer = 0; //Enables popup to be displayed above other menus
        
        [SerializeField]
        internal MenuSO menuSO;
        
        [field: SerializeField]
        internal string Text { get; set; }
        
        public override void OnPointerEnter(PointerEventData eventData)
        {
            // Cancel if no text is given
            string popupText = !string.IsNullOrEmpty(Text) ? Text : menuSO != null ? menuSO.Title : null;
            if (popupText == null)
            {
                return;
            }

            // Instantiate popup
            InstantiatedPanel = Instantiate(panelPrefab, transform.position + instantiationOffset, Quaternion.identity);
            // A value of zero keeps the prefab's own sorting order.
            if (orderInLayer != 0)
            {
                InstantiatedPanel.GetComponent<Canvas>().sortingOrder = orderInLayer;
            }
            // When this is false, the panel ignores pointer raycasts, so the panel itself cannot
            // be hovered or intercept clicks.
            InstantiatedPanel.GetComponent<Image>().raycastTarget = allowHoverOnPanel;
            InstantiatedPanel.GetComponent<Canvas>().sortingLayerName = "GameObjects";
            
            // Set anchors and then text, so that the size of the background is adjusted
            InstantiatedPanel.GetComponentInChildren<TextMeshProUGUI>().text = popupText;
            InstantiatedPanel.GetComponent<RectTransform>().anchorMin = anchorMin;
            InstantiatedPanel.GetComponent<RectTransform>().anchorMax = anchorMax;
            InstantiatedPanel.GetComponent<RectTransform>().pivot = pivot;
            
            InstantiatedPanel.transform.SetParent(transform);
            // Reparenting keeps the panel's world scale, so the local scale is reset to one.
            InstantiatedPanel.transform.localScale = Vector3.one;
            
            InvokeOnHoverPanelInstantiated(InstantiatedPanel);
        }
    }
}
