/*
 * Queues notifications from anywhere and shows them as a stack of NotificationController objects
 * under this transform. PublishNotification enqueues the text with its display time and also logs
 * it to the in-game console. Update starts at most one queued notification per frame, and only
 * while fewer than eight children exist. Each notification runs in its own coroutine: create,
 * refresh the layout, fade in, wait, fade out, destroy.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.HUD.Notifications
{
    public class NotificationManager : MonoBehaviour
    {
        private const int MaxActiveNotifications = 8;
        private const float NotificationTime = 3f;
        private const float FadeSpeedMultiplier = 2f;
        private const float FadeTotalTime = 1f;
        
        public static void PublishNotification(string notification, float time = NotificationTime)
        {
            // Throws if no NotificationManager has run Awake yet, because _instance is still null.
            _instance.notificationQueue.Enqueue((notification, time));
            Menus.SettingsMenu.InGameConsoleManager.Instance.Log(notification);
        }
        
        private static NotificationManager _instance;
        
        private readonly Queue<(string, float)> notificationQueue = new();
        
        [SerializeField] private GameObject notificationPf;
        
        private void Awake()
        {
            if (_instance != null)
            {
                Utils.Log.Error("There is more than one NotificationManager in the scene!");
                Destroy(gameObject);
                return;
            }
            
            _instance = this;
        }
        
        private void Update()
        {
            if (notificationQueue.Count > 0 && transform.childCount < MaxActiveNotifications)
            {
                StartCoroutine(NotificationCoroutine(notificationQueue.Dequeue()));
            }
        }
        
        private IEnumerator NotificationCoroutine((string, float) notification)
        {
            GameObject notificationGO = Instantiate(notificationPf, transform);
            // Making it the first sibling puts the newest notification first in layout order.
            notificationGO.transform.SetAsFirstSibling();
            NotificationController notificationController = notificationGO.GetComponent<NotificationController>();
            // The slider also spans the fades. With the default 3 seconds, fade-in takes about 0.5
            // s, the wait 3 s and fade-out about 0.5 s, which matches 3 + FadeTotalTime = 4.
            notificationController.SetNotification(notification.Item1, notification.Item2 + FadeTotalTime);
            
            // Wait until next frame on this gameobject to refresh the content size fitter.
            yield return new WaitForEndOfFrame(); 
            RefreshContentSize();
            
            yield return notificationController.Fade(true, notificationGO, FadeSpeedMultiplier);
            yield return new WaitForSeconds(notification.Item2);
            yield return notificationController.Fade(false, notificationGO, FadeSpeedMultiplier);
            
            if (notificationGO != null)
            {
                Destroy(notificationGO);
            }
        }
        
        private void RefreshContentSize()
        {
            StartCoroutine(RefreshContent());
        }
        
        private IEnumerator RefreshContent()
        {
            ContentSizeFitter contentSizeFitter = gameObject.GetComponent<ContentSizeFitter>();
            // Switching to Unconstrained for one frame and then back to PreferredSize makes the
            // fitter recompute the height with the new child included.
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            yield return null;
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }
    }
}
