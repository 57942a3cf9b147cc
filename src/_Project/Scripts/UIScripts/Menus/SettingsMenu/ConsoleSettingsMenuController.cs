/*
 * Lists console messages as text rows: Start adds a row for each of up to 100 entries from
 * InGameConsoleManager, then subscribes so every later entry adds one more, and OnDestroy removes
 * that subscription.
 */
using System;
using TMPro;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus.SettingsMenu
{
    public class ConsoleSettingsMenuController : MonoBehaviour
    {
        [SerializeField]
        private GameObject consoleEntryPf;
        [SerializeField]
        private Transform content;
          
        private void Start()
        {
            foreach (var entry in 
                InGameConsoleManager.Instance.GetEntries(100))
            {
                AddConsoleEntry(entry);
            }
            InGameConsoleManager.Instance.OnNewEntry += AddConsoleEntry;
        }

        private void OnDestroy()
        {
            InGameConsoleManager.Instance.OnNewEntry -= AddConsoleEntry;
        }

        private void AddConsoleEntry(ConsoleEntry entry)
        {
            var entryGO = Instantiate(consoleEntryPf, content);
            // Each new row becomes the first child, so the entry added last is shown at the top.
            entryGO.transform.SetAsFirstSibling();
            // The sortable "s" pattern writes the date, a T, then the time; swapping the T for a
            // space gives a date, space, time prefix before the message.
            entryGO.GetComponentInChildren<TextMeshProUGUI>().text = entry.Time.ToString("s", System.Globalization.CultureInfo.CurrentCulture).Replace("T", " ") + " " + entry.Message;
        }
    }
}
