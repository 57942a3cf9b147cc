// Parts both scenes hold: the camera, the event system, the canvas, the error report prompt, and the
// objects that outlive their scene (settings managers, dialog creator, exception manager).
using _Project.Scripts.Persistence;
using _Project.Scripts.UIScripts.HUD;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace IdleGame.Example
{
    internal static class Common
    {
        public static Camera Camera()
        {
            var go = new GameObject("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            var camera = go.AddComponent<Camera>();
            camera.orthographicSize = 5f;
            return camera;
        }

        public static void EventSystem() => new GameObject("EventSystem").AddComponent<EventSystem>();

        public static Transform Canvas()
        {
            var go = Kit.Node("Canvas");
            go.AddComponent<Canvas>();
            return go.transform;
        }

        /// <summary>The objects the welcome scene starts that keep living (each moves itself to DontDestroyOnLoad).</summary>
        public static void Persistent()
        {
            new GameObject("GraphicsSettingsManager").AddComponent<GraphicsSettingsManager>();
            new GameObject("SoundEffectsSettingsManager").AddComponent<SoundEffectsSettingsManager>();
            new GameObject("ConfirmationDialogCreator").AddComponent<ConfirmationDialogCreator>()
                .confirmationDialogPrefab = Prefabs.ConfirmationDialog;
            new GameObject("ExceptionManager").AddComponent<ExceptionManager>();
        }

        /// <summary>The "encountered an issue" prompt (it hides itself until an error is logged).</summary>
        public static EncounteredIssueScript EncounteredIssue(Transform canvas)
        {
            var go = Kit.Node("EncounteredIssue", canvas);
            var issue = go.AddComponent<EncounteredIssueScript>();
            Kit.Text(go, "Text", "Oops! The game encountered an issue. Would you like to send the log to the developer?");
            issue.Set("playerLogsHttpSettings", Data.Http("PlayerLogsSettings"))
                .Set("sendButton", Kit.Button(go, "SendLogsButton", "Send", issue.OnSendPlayerLogsClicked));
            Kit.Button(go, "CloseIssueButton", "Close", issue.OnCloseButtonClicked);
            return issue;
        }
    }
}
