/*
 * Grows a LayoutElement's preferred size by the scrollbar's thickness while that scrollbar is
 * active, and shrinks it back when it is not. Start records the base preferred height for a
 * horizontal bar or width for a vertical bar. Update then rewrites that one property every frame
 * from the base plus the bar's current rect size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts
{
    [RequireComponent(typeof(LayoutElement))]
    public class ScrollRectDynamicWidth : MonoBehaviour
    {
        public GameObject scrollbar;
        public ScrollbarAxis scrollbarAxis;

        private LayoutElement layoutElement;
        private RectTransform rectTransform;

        private float preferredDimensionLength;

        private void Start()
        {
            layoutElement = GetComponent<LayoutElement>();
            rectTransform = scrollbar.GetComponent<RectTransform>();
            preferredDimensionLength = scrollbarAxis switch
            {
                ScrollbarAxis.Horizontal => layoutElement.preferredHeight,
                ScrollbarAxis.Vertical => layoutElement.preferredWidth,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private void Update()
        {
            switch (scrollbarAxis)
            {
                case ScrollbarAxis.Horizontal:
                    // Example: a base height of 200 with an active 20-high bar gives 220.
                    // activeSelf checks only the bar's own flag, and any other write to this
                    // property after Start is overwritten each frame.
                    layoutElement.preferredHeight = !scrollbar.activeSelf
                        ? preferredDimensionLength
                        : preferredDimensionLength + rectTransform.rect.height;
                    break;
                case ScrollbarAxis.Vertical:
                    layoutElement.preferredWidth = !scrollbar.activeSelf
                        ? preferredDimensionLength
                        : preferredDimensionLength + rectTransform.rect.width;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
