/*
 * Keeps an in-memory list of timestamped messages in a single instance exposed through Instance,
 * and raises OnNewEntry after each append. GetEntries returns the newest N entries in their
 * original order as a new list.
 */
using System;
using System.Collections.Generic;
using _Project.Scripts.Utils;
using UnityEngine;

namespace _Project.Scripts.UIScripts.Menus.SettingsMenu
{
    public struct ConsoleEntry
    {
        public DateTime Time { get; set; }
        public string Message { get; set; }
    }

    public class InGameConsoleManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; any later instance logs an error and destroys its own
        /// GameObject.
        /// </summary>
        public static InGameConsoleManager Instance { get; private set; }
        public event Action<ConsoleEntry> OnNewEntry;
        private List<ConsoleEntry> ConsoleLog { get; } = new List<ConsoleEntry>();

        private void Awake()
        {
            if (Instance != null)
            {
                // The full name is needed because this class's own Log method hides the Utils Log
                // type inside it.
                _Project.Scripts.Utils.Log.Error("InGameConsoleManager already exists");
                Destroy(gameObject);
                return;
            }

            Instance = this;
        }

        public void Log(string message)
        {
            ConsoleLog.Add(new ConsoleEntry { Time = DateTime.Now, Message = message });
            // [^1] is the entry just added, passed to subscribers as a struct copy.
            OnNewEntry?.Invoke(ConsoleLog[^1]);
        }

        public List<ConsoleEntry> GetEntries(int entries = -1)
        {
            // With 10 entries, GetEntries(3) returns GetRange(7, 3), the last three; -1, 10 or 20
            // returns all 10.
            if (entries > ConsoleLog.Count || entries == -1)
                entries = ConsoleLog.Count;
            return ConsoleLog.GetRange(ConsoleLog.Count - entries, entries);
        }
    }
}
