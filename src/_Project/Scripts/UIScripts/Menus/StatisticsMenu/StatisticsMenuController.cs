/*
 * Builds a text list of statistics from every IStatisticsProvider on the
 * GameManager/StatisticsManager object and refreshes it once per game second. Start creates, per
 * provider, a bold title row, one row per statistic and a spacer between providers; UpdateEntries
 * walks the same sequence each second. Rows are cached by id, so existing rows only get new text
 * and unseen ids are inserted after the row before them.
 */
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts.GameInfo;
using _Project.Scripts.Statistics;
using _Project.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.Menus.StatisticsMenu
{
    public class StatisticsMenuController : MonoBehaviour
    {
        public Transform statisticsContainer;
        public GameObject spacer;
        private GameObject previous;

        /// <summary>
        /// Keyed by row id; a title uses its title text as id, so titles share one key space with
        /// statistic ids.
        /// </summary>
        private readonly Dictionary<string, TextMeshProUGUI> entryCache = new();

        private List<IStatisticsProvider> statisticsManagers;

        private void Awake()
        {
            statisticsManagers = GameObject.Find("GameManager/StatisticsManager")
                .GetComponents<IStatisticsProvider>()
                .ToList();
        }

        private void Start()
        {
            CreateEntries();
        }

        private void OnEnable()
        {
            GameTimeTracker.OnSecond += UpdateEntries;
        }

        private void OnDisable()
        {
            GameTimeTracker.OnSecond -= UpdateEntries;
        }

        private void UpdateEntries()
        {
            // Resetting this makes each entry created afterwards go in just after the entry (or
            // the provider's title) before it in provider order.
            previous = null;

            // Prepending the title, with the title as both id and text, mirrors CreateEntries, so
            // the title's cached row is found and previous points at it before that provider's
            // statistics.
            foreach (var value in statisticsManagers.SelectMany(provider => provider.GetStatistics()
                         .Prepend(new IdObject<string, string>(provider.GetTitle(), provider.GetTitle()))))
            {
                previous = CreateTextEntry(value.id, value.obj);
            }
        }

        private void CreateEntries()
        {
            for (var i = 0; i < statisticsManagers.Count; i++)
            {
                var statisticsManager = statisticsManagers[i];
                CreateTextEntry(statisticsManager.GetTitle(), statisticsManager.GetTitle(), true);

                foreach (var value in statisticsManager.GetStatistics())
                {
                    CreateTextEntry(value.id, value.obj);
                }

                // Spacers go only between providers: three providers get two spacers.
                if (i != statisticsManagers.Count - 1) AddSpacer();
            }
        }

        private GameObject CreateTextEntry(string id, string text, bool title = false)
        {
            // A cached id only gets its text replaced; font size and style stay as set when the
            // row was made.
            if (entryCache.TryGetValue(id, out var entry))
            {
                entry.text = text;
                return entry.gameObject;
            }

            var go = new GameObject(id, typeof(TextMeshProUGUI), typeof(LayoutElement));
            go.transform.SetParent(statisticsContainer, false);
            // While previous is null the new row stays last, where SetParent put it.
            if (previous != null) go.transform.SetSiblingIndex(previous.transform.GetSiblingIndex() + 1);

            var newEntry = go.GetComponent<TextMeshProUGUI>();
            newEntry.text = text;
            newEntry.enableAutoSizing = true;
            // Auto sizing shrinks text to fit, capped at 28 for titles and 20 for other rows.
            newEntry.fontSizeMax = title ? 28 : 20;
            newEntry.fontStyle = title ? FontStyles.Bold : FontStyles.Normal;

            entryCache[id] = newEntry;
            return go;
        }

        private void AddSpacer()
        {
            Instantiate(spacer, statisticsContainer).GetComponent<LayoutElement>().preferredHeight = 2f;
        }
    }
}
