/*
 * Watches Unity's log for the app's lifetime and, on each logged exception or error, notifies the
 * scene's EncounteredIssueScript, which is looked up on first use and then cached.
 */
using _Project.Scripts.UIScripts.HUD;
using UnityEngine;

namespace _Project.Scripts.Utils
{
    public class ExceptionManager: MonoBehaviour
    {
        private EncounteredIssueScript encounteredIssueScript;
        private void Awake()
        {
            Application.logMessageReceived += HandleException;
            // Keeps the subscription alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            // Unsubscribes so the static log event stops calling a destroyed object.
            Application.logMessageReceived -= HandleException;
        }
        
        private void HandleException(string logString, string stackTrace, LogType type)
        {
            if (type!=LogType.Exception&&type!=LogType.Error) return;
            
            GetEncounteredIssueScript().ExceptionEncountered();
        }

        private EncounteredIssueScript GetEncounteredIssueScript()
        {
            if (encounteredIssueScript!=null) return encounteredIssueScript;
            // Passing true also finds inactive objects, so a hidden issue panel is still located.
            encounteredIssueScript = FindObjectOfType<EncounteredIssueScript>(true);
            return encounteredIssueScript;
        }
    }
}
