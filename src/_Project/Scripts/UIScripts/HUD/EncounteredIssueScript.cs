/*
 * Offers the player a prompt to upload Player.log after an error. ExceptionEncountered shows the
 * prompt and counts the showing, unless the prompt is already open or the 60-second cooldown since
 * the last send or decline is still running. OnSendPlayerLogsClicked reads the log, then either
 * refuses once the report limit is passed or starts SendPlayerLog. SendPlayerLog posts the log as
 * Base64 and hides the prompt. OnCloseButtonClicked asks for confirmation before hiding the
 * prompt.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using _Project.Scripts.Shops.Manager.IGP;
using _Project.Scripts.UIScripts.HUD.Notifications;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts.HUD
{
    public class EncounteredIssueScript : MonoBehaviour
    {
        [SerializeField] private HttpSettingsEditor playerLogsHttpSettings;
        [SerializeField] private Button sendButton;

        private const string EndPoint = "send-log";
        private const int CooldownSeconds = 60;
        private const int MaxReports = 3;
        /// <summary>
        /// Counts how many times the prompt has been shown, not how many uploads succeeded, because
        /// ExceptionEncountered increments it.
        /// </summary>
        private int reportsSent;
        /// <summary>
        /// A default value means nothing has been sent or declined yet, and ExceptionEncountered
        /// treats that as no cooldown.
        /// </summary>
        private DateTime lastReportTime;

        private void Awake()
        {
            gameObject.SetActive(false);
        }

        public void OnCloseButtonClicked()
        {
            ConfirmationDialogCreator.CreateDialog("Are you sure you would not like to report this issue?").OnConfirm += () =>
            {
                // Declining hides the prompt and starts the cooldown, as a send does.
                lastReportTime = DateTime.UtcNow;
                gameObject.SetActive(false);
            };
        }
        
        public void OnSendPlayerLogsClicked()
        {
            // Disabled first so repeated clicks cannot start a second upload; every exit path
            // except the destroy turns it back on.
            sendButton.interactable = false;
            string logContents = ReadPlayerLogFile();
            // Empty also covers read failures, because ReadPlayerLogFile returns an empty
            // string on any exception.
            if (string.IsNullOrEmpty(logContents))
            {
                NotificationManager.PublishNotification("Failed to read Player.log file. Please try again later.", 10);
                sendButton.interactable = true;
                return;
            }
            // The count includes this opening: past the limit the prompt is destroyed instead.
            if (reportsSent > MaxReports)
            {
                // With MaxReports at 3, the first three showings can send. The fourth showing
                // makes reportsSent 4, and a send attempt then removes the prompt for the rest of
                // the session.
                NotificationManager.PublishNotification("You have already sent the maximum number of reports for this game session. Thank you for providing valuable information! <sprite name=\"HeartIcon\">", 10);
                Destroy(gameObject);
                return;
            }
            
            StartCoroutine(SendPlayerLog(logContents));
        }
        
        private IEnumerator SendPlayerLog(string logContents)
        {
            // Convert to base64 to avoid issues with special characters and escape characters
            string base64Logs = Convert.ToBase64String(Encoding.UTF8.GetBytes(logContents));
            
            using UnityWebRequest request = UnityWebRequest.Post(playerLogsHttpSettings.ApiUrl + EndPoint, base64Logs);
            // The endpoint URL is ApiUrl and EndPoint joined by plain concatenation, with no
            // separator added.
            request.SetRequestHeader("Content-Type", "text/plain");
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                NotificationManager.PublishNotification("Thank you for sending the logs! The developer will look into the issue as soon as possible <sprite name=\"HeartIcon\">", 15);
            }
            else
            {
                NotificationManager.PublishNotification("Failed to send the logs. Please try again later.", 10);
            }
            
            // Success and failure both start the cooldown and hide the prompt, so a failed upload
            // cannot be retried until a later exception shows the prompt again.
            lastReportTime = DateTime.UtcNow;
            gameObject.SetActive(false);
            sendButton.interactable = true;
        }
        
        private string ReadPlayerLogFile()
        {
            string playerLogPath = Path.Combine(Application.persistentDataPath, "Player.log");
            string logContents = string.Empty;

            try
            {
                // FileShare.ReadWrite lets the file be opened even while the running game still
                // holds it open for writing.
                using (FileStream fileStream = new FileStream(playerLogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    logContents = streamReader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to read Player.log file. Exception: " + e);
            }

            return logContents;
        }
        
        public void ExceptionEncountered()
        {
            if (gameObject.activeSelf)
            {
                return;
            }
            // For example, after a decline, an exception 45 seconds later is ignored (45 < 60),
            // while one 65 seconds later shows the prompt.
            if (lastReportTime != default && DateTime.UtcNow - lastReportTime < TimeSpan.FromSeconds(CooldownSeconds))
            {
                return;
            }
            
            gameObject.SetActive(true);
            reportsSent++;
        }
    }
}
