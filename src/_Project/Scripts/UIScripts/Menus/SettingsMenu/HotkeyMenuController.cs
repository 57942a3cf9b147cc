/*
 * Creates a row for each hotkey that reports itself visible, plus one reset row, every time the
 * menu is enabled, and destroys them on disable, so the rows always follow HotkeyManager's current
 * list. Rows call RowListening to lock the other rows while one waits for a key, and they call
 * RefreshAll to redraw after a reset of all hotkeys.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.Features.Hotkeys;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus.SettingsMenu
{
    public class HotkeyMenuController : MonoBehaviour
    {
        [SerializeField]
        private GameObject content;
        [SerializeField]
        private GameObject rowPf;
        [SerializeField]
        private GameObject rowResetPf;

        /// <summary>
        /// Holds only the hotkey rows; the reset row is kept apart so RefreshAll and the ID filter
        /// in RowListening never touch it.
        /// </summary>
        private readonly List<HotkeyRowController> rows = new ();
        private HotkeyManager hotkeyManager;
        private HotkeyRowController resetRow;

        private void Awake()
        {
            hotkeyManager = FindObjectOfType<HotkeyManager>();
        }

        private void OnEnable()
        {
            foreach (HotkeyManager.Hotkey hotkey in hotkeyManager.Hotkeys
                .Where(hotkey => hotkey.VisibleInHotkeyMenu()))
            {
                HotkeyRowController row = Instantiate(rowPf, content.transform).GetComponent<HotkeyRowController> ();
                row.SetHotkey(hotkey);
                rows.Add(row);
            }

            GameObject go = Instantiate(rowResetPf, content.transform);
            resetRow = go.GetComponent<HotkeyRowController>();
            // The reset row uses the same row component; IsReset makes its click open the
            // reset-all dialog and makes its OnDisable skip the listening teardown.
            resetRow.IsReset = true;
        }

        private void OnDisable()
        {
            foreach (HotkeyRowController row in rows)
                Destroy(row.gameObject);

            // Cleared because OnEnable appends; without this, reopening the menu would keep
            // references to destroyed rows.
            rows.Clear();

            Destroy(resetRow.gameObject);
        }

        public void RefreshAll()
        {
            foreach (HotkeyRowController rowController in rows)
                rowController.RefreshMeta();
        }

        public void RowListening(string hotkeyID, bool enable)
        {
            // Every row except the one with this ID is locked when enable is true and unlocked
            // again when it is false; the listening row itself is never changed here.
            foreach (HotkeyRowController row in rows.Where(row => row.Hotkey.ID != hotkeyID))
            {
                row.SetRowInteractable(!enable);
            }

            resetRow.SetRowInteractable(!enable);
        }
    }
}
