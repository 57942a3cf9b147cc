/*
 * Builds the settings tab bar from tabList at Start, creating one button per entry from
 * brownButton with a TMP label and storing it by title. Clicking a tab disables its own button,
 * destroys what is in the content container and instantiates that tab's prefab there. It also
 * shows the tab's title after the header's original title. Awake has to run before Start because
 * it finds the child containers by fixed paths and captures that original title.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.SettingsMenu
{
    public class SettingsMenuController : MonoBehaviour
    {
        [Serializable]
        public struct HTabElement
        {
            public string title;
            public string description;
            public GameObject tabContent;
        }

        public GameObject brownButton;
        public List<HTabElement> tabList;
        public TMP_FontAsset fontAsset;

        /// <summary>
        /// Keyed by title, so titles must be unique: a repeated title replaces the earlier mapping.
        /// </summary>
        private readonly Dictionary<string, GameObject> tabButtons = new(); // (button title, actual gameobject)

        private Transform hTabContainer;
        private Transform contentContainer;
        private TextMeshProUGUI menuTitle;
        private TextMeshProUGUI menuDescription;
        private string initialMenuTitle;

        private const string TitleSeparator = " -> ";

        private void Awake()
        {
            hTabContainer = transform.Find("HTabContainer");
            contentContainer = transform.Find("ContentContainer");
            menuTitle = transform.Find("HeaderContainer/HeaderRow/Title")
                .GetComponent<TextMeshProUGUI>();
            menuDescription = transform.Find("HeaderContainer/HeaderRow/Description")
                .GetComponent<TextMeshProUGUI>();
            // Captured once so each click replaces the suffix instead of adding to it: a header
            // reading X becomes "X -> Sound", then "X -> Graphics".
            initialMenuTitle = menuTitle.text;
        }

        private void Start()
        {
            foreach (HTabElement tabElement in tabList)
            {
                GameObject tab =
                    tabButtons[tabElement.title] = CreateHTabElement(tabElement.title);
                tab.transform.SetParent(hTabContainer.transform, false);

                tab.GetComponent<Button>().onClick.AddListener(
                    () => OnTabClick(tabElement)
                );
            }

            // Opens the first tab at start; tabList must have at least one entry.
            OnTabClick(tabList[0]);
        }

        private void OnTabClick(HTabElement tabElement)
        {
            EnableAllTabButtons();
            tabButtons[tabElement.title].GetComponent<Button>().interactable = false;

            // Quick and ugly way to delete the current content
            foreach (Transform child in contentContainer)
                Destroy(child.gameObject);

            GameObject newTabElement = Instantiate(
                tabElement.tabContent,
                contentContainer,
                false
            );
            newTabElement.transform.localPosition = Vector3.zero;

            menuTitle.text = initialMenuTitle + TitleSeparator + tabElement.title;
            menuDescription.text = tabElement.description;
        }

        private void EnableAllTabButtons()
        {
            foreach (GameObject button in tabButtons.Values)
                button.GetComponent<Button>().interactable = true;
        }

        private GameObject CreateHTabElement(string title)
        {
            // Created under this transform and moved into the tab container by Start.
            GameObject button = Instantiate(brownButton, transform, false);

            GameObject textObj = new GameObject("Text");
            textObj.transform.SetParent(button.transform, false);

            TextMeshProUGUI text = textObj.AddComponent<TextMeshProUGUI>();
            text.text = title;
            text.alignment = TextAlignmentOptions.CenterGeoAligned;
            text.fontSize = 24;
            // The anchors stretch the label over the whole button, and offsetMin raises its bottom
            // edge by 5 units.
            text.rectTransform.anchorMin = Vector2.zero;
            text.rectTransform.anchorMax = Vector2.one;
            text.rectTransform.offsetMax = Vector2.zero;
            text.rectTransform.offsetMin = new Vector2(0, 5);
            text.font = fontAsset;
            return button;
        }
    }
}
