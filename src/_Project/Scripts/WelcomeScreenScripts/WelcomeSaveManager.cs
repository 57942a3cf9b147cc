/*
 * Builds the save menu in Start. It clears existing children, then creates one SaveMenuEntry for
 * each slot from 1 to MaxSaves, filled with a stored save when one matches.
 */
using System.Linq;
using _Project.Scripts.Persistence;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _Project.Scripts.WelcomeScreenScripts
{
    public class WelcomeSaveManager : MonoBehaviour
    {
        [SerializeField] private GameObject saveMenuEntryPf;
        private const int MaxSaves = 4;
        
        private void Start()
        {
            transform.DestroyAllChildren();
            // The key is the fifth character of the file name read as a digit, so "Save3" gives
            // '3' minus '0', which is 3. Two files with the same digit make ToDictionary throw.
            var saveDictionary = SaveFileIO.GetStoredGameSaves().
                ToDictionary(info => info.Name[4] - '0', info => info);
            for (var i = 0; i < MaxSaves; i++)
            {
                var saveEntry = Instantiate(saveMenuEntryPf, transform);
                saveEntry.GetComponent<SaveMenuEntry>().SetSaveInfo(saveDictionary.TryGetValue(i + 1, out var fileInfo) ? fileInfo : null, i + 1);
            }
        }
    }
}
